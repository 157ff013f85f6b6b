/*
 * Describes one uploaded file by its name, Guid, extension, URL, category, language, orientation
 * and file type. It also holds nullable links to the product, plan, benefit or other item the file
 * belongs to. The parameterized constructor fills only the file facts and leaves every link null,
 * and DetachIds clears the links again.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Attachment
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        public Guid Guid { get; set; }
        public string Extension { get; set; }
        public string FileUrl { get; set; }
        public AttachmentCategory Category { get; set; }
        public ServiceLanguage FileLanguage { get; set; }
        public OrientationType? Orientation { get; set; }
        public AttachmentFileType UploadedFileType { get; set; }
        public int? ProductId { get; set; }
        public int? EntertainmenteId { get; set; }
        public int? InterestId { get; set; }
        public int? PrimaryPlanId { get; set; }
        public int? SecondaryPlanId { get; set; }
        public int? PlanCategoryId { get; set; }
        public int? CarouselEntityId { get; set; }
        public int? HeroPackageId { get; set; }
        public int? AddedBy { get; set; }
        public int? BenefitId { get; set; }
        public DateTime AddedDate { get; set; }

        public Attachment()
        {
        }

        /// <summary>
        /// Orientation defaults to null; UploadedFileType, AddedBy and AddedDate are left at their
        /// type defaults.
        /// </summary>
        public Attachment(string fileName, Guid guid, string extension, string fileUrl, AttachmentCategory category, ServiceLanguage language, OrientationType? orientation = null)
        {
            FileName = fileName;
            Guid = guid;
            Extension = extension;
            FileUrl = fileUrl;
            Category = category;
            FileLanguage = language;
            Orientation = orientation;
        }

        /// <summary>
        /// Clears eight of the link ids. HeroPackageId is not among them, so a hero package link
        /// survives, and AddedBy is untouched.
        /// </summary>
        public void DetachIds()
        {
            ProductId = null;
            EntertainmenteId = null;
            InterestId = null;
            PrimaryPlanId = null;
            SecondaryPlanId = null;
            PlanCategoryId = null;
            CarouselEntityId = null;
            BenefitId = null;
        }
    }
}
