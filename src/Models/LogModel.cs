/*
 * One log entry; its kind comes from the Add method used.
 */
namespace OnlineCasinoModel
{
    public class LogModel
    {
        public int MemberId { get; set; }
        public string Message { get; set; }
    }
}
