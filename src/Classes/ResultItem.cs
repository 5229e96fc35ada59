namespace FileRecovery.Classes
{
    /// <summary>
    /// One row of the result list: a deleted or lost file and the file system it is recovered from.
    /// </summary>
    public class ResultItem
    {
        public FileSystemElement Element { get; set; }
        public FileSystem FileSystem { get; set; }
        public bool IsChecked { get; set; }
        public string Path { get; set; }
        public string Type { get; set; }
        public string Drive { get; set; }
        public string Category { get; set; }
    }
}
