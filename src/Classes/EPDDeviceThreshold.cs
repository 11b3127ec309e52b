using System.Data.SQLite;
using Dapper;

namespace DosiBase.Classes
{
    internal class EPDDeviceThreshold
    {
        /// <summary>
        /// The tThresholds row of a task code, or null when there is none.
        /// </summary>
        public static tEPDsDeviceThresholds ReadEpdDeviceThreshold(string code)
        {
            using (var connection = new SQLiteConnection(Program.connectionString))
            {
                return connection.QueryFirstOrDefault<tEPDsDeviceThresholds>("SELECT * FROM tThresholds WHERE Code = @Code", new { Code = code });
            }
        }
    }
}
