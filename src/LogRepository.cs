using OnlineCasinoData.Interfaces;
using OnlineCasinoModel;

namespace OnlineCasinoData
{
    public class LogRepository : ILogRepository
    {
        private static readonly ConnectionStringSettings settings = new ConnectionStringSettings();
        private readonly string connectionString = settings.GetConnectionString();

        public void AddExceptionLog(LogModel logModel)
        {
        }

        public void AddInformationLog(LogModel logModel)
        {
        }

        public void AddGameLog(LogModel logModel)
        {
        }

        public void AddUserlog(LogModel logModel)
        {
        }
    }
}
