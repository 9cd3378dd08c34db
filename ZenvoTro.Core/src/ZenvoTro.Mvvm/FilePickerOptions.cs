namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// What a file picker offers: the filter, the folder it opens in and the file name it proposes.
    /// </summary>
    public class FilePickerOptions
    {
        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }
    }
}
