/*
 * User row with a required Company reference plus name, phone, email and user name. DepartmentID,
 * SalutationID and JobFunctionID are bare Guid? columns without ForeignKey attributes, so the
 * extension library does not relate them.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Users
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(Company)), NotNull]
        public Guid CompanyID { get; set; }

        public Guid? DepartmentID { get; set; }

        public Guid? SalutationID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public Guid? JobFunctionID { get; set; }

        public string UserName { get; set; }

        public bool IsDeleted { get; set; }
    }
}
