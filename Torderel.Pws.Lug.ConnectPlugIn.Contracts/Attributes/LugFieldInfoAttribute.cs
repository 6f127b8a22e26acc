/*
 * Names the payroll engine field behind a class or a property. A class-level attribute names the
 * pers-agg that holds the resource and its key field. With one id every request mode uses it; with
 * two the second is written on create and update; with three the third is used on delete.
 */
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes
{
    [CLSCompliant(false)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class LugFieldInfoAttribute : Attribute
    {
        public LugFieldInfoAttribute(int fieldId, bool readOnly = false, bool isMandatoryToCreate = false)
            : this(fieldId, fieldId, fieldId, readOnly, isMandatoryToCreate)
        {
        }

        public LugFieldInfoAttribute(int readFieldId, int writeFieldId, bool readOnly = false, bool isMandatoryToCreate = false)
            : this(readFieldId, writeFieldId, readFieldId, readOnly, isMandatoryToCreate)
        {
        }

        public LugFieldInfoAttribute(int readFieldId, int writeFieldId, int deleteFieldId, bool readOnly = false, bool isMandatoryToCreate = false)
        {
            ReadFieldId = readFieldId;
            WriteFieldId = writeFieldId;
            DeleteFieldId = deleteFieldId;
            ReadOnly = readOnly;
            IsMandatoryToCreate = isMandatoryToCreate;
        }

        public int ReadFieldId { get; }

        public int WriteFieldId { get; }

        public int DeleteFieldId { get; }

        /// <summary>
        /// True where the field is never written through the API.
        /// </summary>
        public bool ReadOnly { get; }

        /// <summary>
        /// True where a create request must give the field.
        /// </summary>
        public bool IsMandatoryToCreate { get; }
    }
}
