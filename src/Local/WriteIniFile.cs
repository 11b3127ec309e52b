using System.IO;
using System.Linq;

namespace DosiBase.Local
{
    public static class WriteIniFile
    {
        /// <summary>
        /// Writes name=value into Program.FileIni in place of the first line that starts with the
        /// name, the line that Program.AssignSetting reads; with no such line, appends it when
        /// append is true.
        /// </summary>
        public static void UpdateSetting(string name, string value, bool append)
        {
            var lines = File.ReadAllLines(Program.FileIni).ToList();
            int index = lines.FindIndex(s => s.StartsWith(name));
            if (index >= 0)
            {
                lines[index] = name + "=" + value;
            }
            else if (append)
            {
                lines.Add(name + "=" + value);
            }
            else
            {
                return;
            }
            File.WriteAllLines(Program.FileIni, lines);
        }
    }
}
