namespace DosiBase.Local
{
    /// <summary>
    /// One translation pair of a LANG file.
    /// </summary>
    public class Lang
    {
        public Lang(string from, string to)
        {
            From = from;
            To = to;
        }

        public string From { get; set; }
        public string To { get; set; }
    }
}
