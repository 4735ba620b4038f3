/*
 * Reads the "Test_Game" connection string from the application configuration for the repositories
 * to use.
 */
using System.Configuration;

namespace OnlineCasinoData
{
    public class ConnectionStringSettings
    {
        public string GetConnectionString()
        {
            return ConfigurationManager.ConnectionStrings["Test_Game"].ConnectionString;
        }
    }
}
