/*
 * Outcome of a database connection test: a success flag plus messages.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public class TestDatabaseConnectionResult
    {
        public string[] Messages;
        public bool Result;
    }
}
