/*
 * Holds a JSA document's header fields as a SQLite row, with its printed sections carried
 * alongside.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A JSA document.
    /// </summary>
    public class Topic
    {
        /// <summary>
        /// Not AutoIncrement, so the id must be set before insert, and inserting an existing id
        /// fails.
        /// </summary>
        [PrimaryKey]
        public int TopicId { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Division { get; set; }

        public string Project { get; set; }

        public string Location { get; set; }

        public string Author { get; set; }

        public string ChangeDate { get; set; }

        public string Company { get; set; }

        public string Approved { get; set; }

        public string Status { get; set; }

        public string PictureFile { get; set; }

        public int Modified { get; set; }

        /// <summary>
        /// Ignore keeps this list out of the table; the sections are stored as TopicSection rows
        /// that share this TopicId.
        /// </summary>
        [Ignore]
        public List<TopicSection> Sections { get; set; }
    }
}
