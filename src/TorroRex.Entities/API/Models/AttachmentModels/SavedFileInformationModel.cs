/*
 * Result of saving a file: its Guid, name and URL, which the one constructor sets together.
 */
using System;

namespace TorroRex.Entities.API.Models.AttachmentModels
{
    public class SavedFileInformationModel
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }

        public SavedFileInformationModel(Guid guid, string name, string url)
        {
            Guid = guid;
            Name = name;
            Url = url;
        }
    }
}
