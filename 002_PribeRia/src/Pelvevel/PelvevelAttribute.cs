/*
 * Two plain data holders for attribute definitions and their values: PelvevelAttribute carries an
 * attribute's identity, datatype and display flags, and PelvevelAttributeValue carries one textual
 * value. The attribute can hold its values in LoadedValues, and GetDuplicateWithNoData copies an
 * attribute's definition without those values. The only real logic is GetValueAsDate, which turns
 * a value's text into a DateTime by trying fixed formats first, then a culture-dependent parse,
 * then a default date.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using Krystalware.UploadHelper;
using System.Xml.XPath;

namespace PribeRia.Pelvevel
{
    public class PelvevelAttribute
    {
        private string _Id;
        private string _Name;
        private string _Code;
        private string _Datatype;
        private string _AttributeHandler;
        /// <summary>
        /// This flag and the other Is* members are kept as raw strings. Nothing here converts or
        /// checks them, so the spellings that count as true are decided by the code that reads
        /// them.
        /// </summary>
        private string _IsUnique;
        private string _IsStatic;
        private string _IsMultivalue;
        private List<string> _ListValues;
        private List<string> _ReferenceTemplateIds;
        private string _IsSelected;
        private string _IsOutputHidden;
        private string _IsInputHidden;
        private NameValueCollection _AttributeMetadata;
        /// <summary>
        /// Filled only when values are loaded onto this instance. GetDuplicateWithNoData leaves it
        /// null on the copy.
        /// </summary>
        private List<PelvevelAttributeValue> _LoadedValues;

        /// <summary>
        /// Datatype, Code, IsUnique and every other member stay null, so callers must allow for
        /// null.
        /// </summary>
        public PelvevelAttribute(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public PelvevelAttribute(string id, string name, string datatype, string code, string isunique)
        {
            Id = id;
            Name = name;
            Datatype = datatype;
            Code = code;
            IsUnique = isunique;
        }

        /// <summary>
        /// Creates a clone, but not containing any attribute value data even if AttributeLoad was used.
        /// </summary>
        /// <returns></returns>
        public PelvevelAttribute GetDuplicateWithNoData()
        {
            PelvevelAttribute aNew = new PelvevelAttribute(Id, Name, Datatype, Code, IsUnique);
            aNew.IsSelected = IsSelected;
            // ReferenceTemplateIds, ListValues and AttributeMetadata are assigned by reference, so
            // the copy and the original share the same collection objects. Adding to one list
            // changes what the other sees.
            aNew.ReferenceTemplateIds = ReferenceTemplateIds;

            aNew.IsMultivalue = IsMultivalue;
            aNew.ListValues = ListValues;
            aNew.IsStatic = IsStatic;
            aNew.AttributeHandler = AttributeHandler;
            aNew.IsInputHidden = IsInputHidden;
            aNew.IsOutputHidden = IsOutputHidden;
            aNew.AttributeMetadata = AttributeMetadata;
            return aNew;
        }

        public override string ToString()
        {
            // Name "Price" with Datatype "number" gives "Price [number]". A null Datatype
            // concatenates as empty, giving "Price []".
            return Name + " [" + Datatype + "]";
        }

        public virtual string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        public virtual string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public virtual string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        public virtual string Datatype
        {
            get { return _Datatype; }
            set { _Datatype = value; }
        }
        public virtual string AttributeHandler
        {
            get { return _AttributeHandler; }
            set { _AttributeHandler = value; }
        }
        public virtual string IsUnique
        {
            get { return _IsUnique; }
            set { _IsUnique = value; }
        }
        public virtual string IsStatic
        {
            get { return _IsStatic; }
            set { _IsStatic = value; }
        }
        public virtual string IsMultivalue
        {
            get { return _IsMultivalue; }
            set { _IsMultivalue = value; }
        }
        public virtual List<string> ListValues
        {
            get { return _ListValues; }
            set { _ListValues = value; }
        }
        public virtual List<string> ReferenceTemplateIds
        {
            get { return _ReferenceTemplateIds; }
            set { _ReferenceTemplateIds = value; }
        }
        public virtual string IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; }
        }
        public virtual string IsOutputHidden
        {
            get { return _IsOutputHidden; }
            set { _IsOutputHidden = value; }
        }
        public virtual string IsInputHidden
        {
            get { return _IsInputHidden; }
            set { _IsInputHidden = value; }
        }
        public virtual NameValueCollection AttributeMetadata
        {
            get { return _AttributeMetadata; }
            set { _AttributeMetadata = value; }
        }
        public virtual List<PelvevelAttributeValue> LoadedValues
        {
            get { return _LoadedValues; }
            set { _LoadedValues = value; }
        }
    }


    /// <summary>
    /// One attribute value held as text. ReferenceId and ExternalReferenceLink are optional and are
    /// set separately from the constructor.
    /// </summary>
    public class PelvevelAttributeValue
    {

        private string _Value;
        private string _ReferenceId;
        private string _ExternalReferenceLink;

        public PelvevelAttributeValue(string value) { Value = value; }

        public virtual string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        public virtual string ReferenceId
        {
            get { return _ReferenceId; }
            set { _ReferenceId = value; }
        }
        public virtual string ExternalReferenceLink
        {
            get { return _ExternalReferenceLink; }
            set { _ExternalReferenceLink = value; }
        }



        /// <summary>
        /// Tries to parse a date from attribute value. Removes zone from dates like '2014-01-01 00:00:00 EET' and tries to parse anyway.
        /// Returns empty date if parse failed.
        /// </summary>
        /// <returns></returns>
        public DateTime GetValueAsDate()
        {
            DateTime result;
            string[] formats = new string[] { "yyyy-MM-dd'T'HH:mm:ssZ", "yyyy-MM-dd HH:mm:ss zzzz", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss", "MM/dd/yyyy HH:mm:ss", "dd.MM.yyyy HH:mm:ss", "yyyy-MM-dd HH:mm", "dd.MM.yyyy HH:mm", "MM/dd/yyyy HH:mm", "yyyy-MM-dd", "dd.MM.yyyy", "MM/dd/yyyy" };
            // Every parse below works on the string returned here, not on Value itself.
            string value = ParseDateTime.TimeZoneToOffset(Value);
            // The formats are matched in invariant culture, so "01/02/2014" can only match the
            // MM/dd/yyyy pattern, never dd.MM.yyyy.
            if (DateTime.TryParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                DateTimeOffset offsetResult;
                // DateTime parsing of an offset pattern shifts the result to local time. Taking
                // DateTimeOffset.DateTime keeps the clock time as written and drops the offset.
                // For "2014-01-01 00:00:00 +02:00" the result is midnight of 2014-01-01, whatever
                // the machine's zone.
                if (DateTimeOffset.TryParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out offsetResult))
                    result = offsetResult.DateTime;
                return result;
            }
            else
                if (DateTime.TryParse(value, out result))
            {
                return result;
            }
            else 
            {
                // This is DateTime.MinValue (0001-01-01 00:00:00), so callers can only detect a
                // failed parse by comparing against that value.
                return new DateTime();
            }
        }


    }
}
