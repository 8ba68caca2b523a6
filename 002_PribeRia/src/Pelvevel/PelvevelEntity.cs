using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

namespace PribeRia.Pelvevel {
    /// <summary>
    /// This class represents an entity in the system
    /// </summary>
    public class PelvevelEntity {

        private PelvevelTemplate _template;

        /// <summary>
        /// Id of the entity.
        /// </summary>
        private string _Id;

        /// <summary>
        /// Name of the entity.
        /// </summary>
        private string _Name;

        /// <summary>
        /// ID of the folder the entity is in.
        /// </summary>
        private string _FolderId;

        /// <summary>
        /// Extracted name/value attribute pairs that were used to identify this entity.
        /// </summary>
        private List<PelvevelAttribute> _IdAttributes;

        /// <summary>
        /// Loaded name/value attribute pairs. Always contain the name/value pair used to identify this entity.
        /// </summary>
        private OrderedDictionary _LoadedAttributes;

        /// <summary>
        /// Create a new pelvevelEntity object
        /// </summary>
        /// <param name="template"></param>
        public PelvevelEntity(PelvevelTemplate template) {

            this.Template = template;
        }

        /// <summary>
        /// The pelvevelTemplate object belonging to this instance of PelvevelEntity.
        /// </summary>
        public virtual PelvevelTemplate Template {
            get { return _template; }
            set { this._template = value; }
        }

        /// <summary>
        /// ID of the entity in Pelvevel database.
        /// </summary>
        public virtual string Id {
            get { return _Id; }
            set { this._Id = value; }
        }


        /// <summary>
        /// Name of the entity in Pelvevel database.
        /// </summary>
        public virtual string Name {
            get { return _Name; }
            set { this._Name = value; }
        }

        /// <summary>
        /// ID of the Folder the entity resides in.
        /// </summary>
        public virtual string FolderId {
            get { return _FolderId; }
            set { this._FolderId = value; }
        }

        /// <summary>
        /// Extracted name/value attribute pairs that were used to identify this entity.
        /// </summary>
        public virtual List<PelvevelAttribute> IdAttributes {
            get { return _IdAttributes; }
            set { this._IdAttributes = value; }
        }

        /// <summary>
        /// Loaded name/value attribute pairs.
        /// </summary>
        public virtual OrderedDictionary LoadedAttributes {
            get { return _LoadedAttributes; }
            set { this._LoadedAttributes = value; }
        }

   
        /// <summary>
        /// Returns the values loaded for one attribute, looked up by attribute id. The result is
        /// null, not an empty list, when nothing is loaded, the id is null, or the attribute is
        /// absent. GetEntities adds an attribute only once it finds a non-empty value, so an
        /// attribute with no stored value also gives null.
        /// </summary>
        public List<PelvevelAttributeValue> GetAttributeValues(string attributeId) {
            if (LoadedAttributes != null && attributeId != null && LoadedAttributes.Contains(attributeId)) {
                // Entries must be PelvevelAttribute objects. Any other type makes the cast yield
                // null, and reading LoadedValues then throws.
                return (LoadedAttributes[attributeId] as PelvevelAttribute).LoadedValues;
            }
            return null;
        }

        /// <summary>
        /// Resolves the code to an attribute id through Template, which must be set. An unknown
        /// code gives null.
        /// </summary>
        public List<PelvevelAttributeValue> GetAttributeValuesForCode(string code) {
            PelvevelAttribute attribute = Template.GetAttributeForCode(code);
            if (attribute != null) {
                return this.GetAttributeValues(attribute.Id);
            } else {
                return null;
            }
        }

    }
}
