/*
 * Writes log entries through the single "AddLog" stored procedure. Each public method only fixes
 * the log type label ("Exception", "Information", "Game" or "User") and passes the model on to
 * AddLog. AddLog opens a connection per call and sends the label, member id and message.
 */
using OnlineCasinoData.Interfaces;
using OnlineCasinoModel;
using System;
using System.Data;
using System.Data.SqlClient;

namespace OnlineCasinoData
{
    public class LogRepository : ILogRepository
    {
        private static readonly ConnectionStringSettings settings = new ConnectionStringSettings();
        private readonly string connectionString = settings.GetConnectionString();

        public void AddExceptionLog(LogModel logModel)
        {
            AddLog("Exception", logModel);
        }

        public void AddInformationLog(LogModel logModel)
        {
            AddLog("Information", logModel);
        }

        public void AddGameLog(LogModel logModel)
        {
            AddLog("Game", logModel);
        }

        public void AddUserlog(LogModel logModel)
        {
            AddLog("User", logModel);
        }

        /// <summary>
        /// Binds the three named parameters and runs the procedure once. Any connection or SQL
        /// error reaches the caller with its original stack, because the catch only rethrows.
        /// </summary>
        private void AddLog(string logType, LogModel logModel)
        {
            try
            {
                using(SqlConnection conn = new SqlConnection(connectionString))
                {
                    using(SqlCommand cmd = new SqlCommand("AddLog", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@LogType", logType);
                        cmd.Parameters.AddWithValue("@MemberId", logModel.MemberId);
                        cmd.Parameters.AddWithValue("@Message", logModel.Message);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
