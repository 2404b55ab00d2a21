using System;
using SQLite;

namespace SafetyTraining.Services.Migrations
{
    [Table("DbVersion")]
    class DbVersion
    {
        [PrimaryKey]
        [Column("Id")]
        [AutoIncrement]
        public int Id { get; set; }

        [Column("CurrentVersion")]
        public String CurrentVersion { get; set; }

        /// <summary>
        /// A missing version parses as "0.0", which sorts below every real version, so all migrators
        /// run.
        /// </summary>
        [Ignore]
        public Version ParsedVersion => new Version(CurrentVersion ?? "0.0");
    }
}
