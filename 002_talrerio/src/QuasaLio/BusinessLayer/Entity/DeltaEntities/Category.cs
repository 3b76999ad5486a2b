/*
 * SQLite entity for a category, with self-referencing parent and child links and its component
 * items, managed through SQLiteNetExtensions relationship attributes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Category
    {
        [PrimaryKey]
        [NotNull]
        public Guid ID { get; set; }
        public Guid? CompanyID { get; set; }
        public string Name { get; set; }
        public string ImagePath { get; set; }
        public bool IsVisible { get; set; }
        public int? SortOrder { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsImageStored { get; set; }

        public string OriginalImageFilePath { get; set; }

        public int Level { get; set; }

        public string FullPath { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// CategoryViewModel finds a category's descendants by checking whether this text contains
        /// that category's ID.
        /// </summary>
        public string FullPathBasedOnIds { get; set; }

        /// <summary>
        /// Self-reference to another Category row; ParentCategory and Categories are resolved
        /// through this key.
        /// </summary>
        [ForeignKey(typeof(Category))]
        public Guid? ParentID { get; set; }

        [ManyToOne]
        public Category ParentCategory { get; set; }

        [OneToMany]
        public List<Category> Categories { get; set; }

        [OneToMany]
        public List<ComponentItem> ComponentItems { get; set; }
    }
}
