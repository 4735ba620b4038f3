/*
 * Declares four log-writing operations, one per log kind, each taking a LogModel.
 */
using OnlineCasinoModel;

namespace OnlineCasinoData.Interfaces
{
    public interface ILogRepository
    {
        void AddExceptionLog(LogModel logModel);
        void AddInformationLog(LogModel logModel);
        void AddGameLog(LogModel logModel);
        void AddUserlog(LogModel logModel);
    }
}
