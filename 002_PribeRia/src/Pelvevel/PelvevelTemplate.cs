using System;
using System.Collections.Specialized;
using System.Web;
using System.Collections.Generic;

namespace PribeRia.Pelvevel
{
    /// <summary>
    /// PelvevelTemplate holds the information of an Entity Type in Pelvevel
    /// </summary>
    public class PelvevelTemplate
    {

        /// <summary>
        /// Id is unique identifier
        /// </summary>
        private string _Id;
        /// <summary>
        /// Name is human readable name of the Entity Type
        /// </summary>
        private string _Name;
        /// <summary>
        /// Code is usually used in interfaces and integrations, and must be unique
        /// </summary>
        private string _Code;
        /// <summary>
        /// SystemCode of the Entity Type
        /// </summary>
        private string _SystemCode;
        /// <summary>
        /// And ordered dictionary of attributes this Entity Type uses
        /// </summary>
        private OrderedDictionary _TemplateAttributes;


        /// <summary>
        /// Note the argument order: name comes before id. TemplateAttributes is not set here and
        /// stays null until assigned.
        /// </summary>
        public PelvevelTemplate(string name, string id, string code, string systemCode)
        {
            Id = id;
            Name = name;
            Code = code;
            SystemCode = systemCode;
        }

        /// <summary>
        /// String formatting and display show the template's Name, which is null when no name was
        /// given.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Id is unique identifier
        /// </summary>
        public virtual string Id
        {
            get => _Id;
            set => _Id = value;
        }

        /// <summary>
        /// Name is human readable name of the Entity Type
        /// </summary>
        public virtual string Name
        {
            get => _Name;
            set => _Name = value;
        }

        /// <summary>
        /// Code is usually used in interfaces and integrations, and must be unique
        /// </summary>
        public virtual string Code
        {
            get => _Code;
            set => _Code = value;
        }

        /// <summary>
        /// SystemCode of the Entity Type
        /// </summary>
        public virtual string SystemCode
        {
            get => _SystemCode;
            set => _SystemCode = value;
        }

        /// <summary>
        /// And ordered dictionary of attributes this Entity Type uses
        /// </summary>
        public virtual OrderedDictionary TemplateAttributes
        {
            get => _TemplateAttributes;
            set => _TemplateAttributes = value;
        }

        /// <summary>
        /// Returns the first attribute whose Code matches exactly, in insertion order, or null when
        /// none matches. TemplateAttributes must be assigned first, or the loop throws.
        /// </summary>
        public PelvevelAttribute GetAttributeForCode(string attributeCode)
        {
            foreach(PelvevelAttribute att in _TemplateAttributes.Values)
            {
                if (att.Code == attributeCode) return att;
            }
            return null;
        }


    }

}
