namespace LocalStorage.StorageMembers.BaseMember
{
    /// <summary>
    /// Edits to an item raise no PropertyChanged.
    /// </summary>
    public class ImageInfo
    {
        public string Name { get; set; } //Имя, которое будет отображаться в баннере
        public string FileName { get; set; } //Имя файла, откуда брать картинку
        public string FileHash { get; set; } //хэш файла 
    }
}
