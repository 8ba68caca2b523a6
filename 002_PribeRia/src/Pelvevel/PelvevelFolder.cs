using System.Collections.Generic;

namespace PribeRia.Pelvevel {
    /// <summary>
    /// Folder for Pelvevel entities.
    /// </summary>
    public class PelvevelFolder {

        /// <summary>
        /// Unique Pelvevel ID for this folder.
        /// </summary>
        private string _Id;

        /// <summary>
        /// Name of the folder.
        /// </summary>
        private string _Name;

        
        private PelvevelFolder _Parent;

        private List<PelvevelFolder> _SubFolders;
     
        /// <summary>
        /// Links both ways: sets Parent and appends this folder to the parent's SubFolders,
        /// creating the list on the first child. Building a folder twice with the same parent adds
        /// it twice. A null parent leaves a root folder.
        /// </summary>
        public PelvevelFolder(string id, string name, PelvevelFolder parent) {
            this.Name = name;
            this.Id = id;
            if (parent != null) {
                this.Parent = parent;
                if (parent.SubFolders == null) {
                    parent.SubFolders = new List<PelvevelFolder>();
                }
                parent.SubFolders.Add(this);
            }
        }

        /// <summary>
        /// SubFolders stays null for a folder that never got a child, so null and empty both mean
        /// no children.
        /// </summary>
        public bool HasChidren() {
            return (SubFolders != null && SubFolders.Count > 0);
        }

        /// <summary>
        /// Unique Pelvevel ID for this folder.
        /// </summary>
        public virtual string Id {
            get { return _Id; }
            set { this._Id = value; }
        }


        /// <summary>
        /// Name of the folder.
        /// </summary>
        public virtual string Name {
            get { return _Name; }
            set { this._Name = value; }
        }

        /// <summary>
        /// Parent of this folder. Null if the folder is in the root of templates allowed folder.
        /// </summary>
        public virtual PelvevelFolder Parent {
            get { return _Parent; }
            set { this._Parent = value; }
        }

        /// <summary>
        /// List of subfolders for this folder.
        /// </summary>
        public virtual List<PelvevelFolder> SubFolders {
            get { return _SubFolders; }
            set { this._SubFolders = value; }
        }

    }
}
