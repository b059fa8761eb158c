using System;

namespace Project.DB.WhatsApp.Model
{
    public class WAGroupInfo
    {
        public DateTime CreationDate { get; set; }
        public string CreatorJID { get; set; }
        public string SubjectOwnerJID { get; set; }
        public DateTime SubJectTimeStamp { get; set; }
    }

    public class WAGroupMember
    {
        public string MemberJID { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsActive { get; set; }
    }

    public class WAGroupMembersChange
    {
        public string GroupJID { get; set; }
        public DateTime ChangeDate { get; set; }
        public int ChangeType { get; set; }
        public string HashBeforeChange { get; set; }
    }
}
