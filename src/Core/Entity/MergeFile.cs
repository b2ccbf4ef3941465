namespace SolmeRen.Core.Entity
{
    /// <summary>
    /// Nothing here checks Input, PageRange or Pwd; each stays null until set.
    /// </summary>
    public class MergeFile
    {
        public string Input { get; set; }
        public string PageRange { get; set; }

        /// <summary>
        /// If source file(s) is/are encrypted( with a password)
        /// </summary>
        public string Pwd { get; set; }
    }
}
