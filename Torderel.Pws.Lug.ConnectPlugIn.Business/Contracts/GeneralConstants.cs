/*
 * Constants shared by the plug-in. Messages builds the process messages the plug-in reports: each
 * member returns a new ProcessMessage, because callers change its severity and prefix its
 * description, with the member's name as Id, severity Error and a description naming its
 * arguments. DateTimeConverter names the output device of accounting months written back to the
 * payroll engine.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Torderel.Connect.Contracts.Message;
using Torderel.Pws.Lug.Wrap.TL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts
{
    /// <summary>
    /// A static holder with no state of its own; its members are reached only through the nested
    /// classes, and nothing in it changes after load.
    /// </summary>
    public static class GeneralConstants
    {
        /// <summary>
        /// Being a const, this value is copied into every assembly that reads it at compile time,
        /// so those assemblies must be rebuilt for a change here to reach them.
        /// </summary>
        public static class DateTimeConverter
        {
            /// <summary>Accounting months are written as MM/yyyy, like every other month the plug-in writes.</summary>
            public const TLOutputFormat.EDevice OutputFormatDate = TLOutputFormat.EDevice.OFLINE;
        }

        /// <summary>
        /// The parameterless members are properties, so each read builds another instance; two
        /// reads are never the same reference, and a changed severity or description on one does
        /// not affect the next.
        /// </summary>
        public static class Messages
        {
            /// <summary>
            /// A null clientId formats as an empty string, giving "Client  is found in several data
            /// paths…" with a doubled space.
            /// </summary>
            public static ProcessMessage AmbiguousClient(string clientId) => New(nameof(AmbiguousClient), "Client {0} is found in several data paths and no preferred data path is set for it.", clientId);

            public static ProcessMessage AppLocked => New(nameof(AppLocked), "The application is locked for the current user.");

            public static ProcessMessage BatchRequestNotSuccessful => New(nameof(BatchRequestNotSuccessful), "No element of the batch could be written.");

            public static ProcessMessage CannotAddHistoricalEntry(string typeName) => New(nameof(CannotAddHistoricalEntry), "A history entry of {0} could not be added.", typeName);

            public static ProcessMessage CannotCreateObject(string typeName) => New(nameof(CannotCreateObject), "{0} could not be created.", typeName);

            public static ProcessMessage CannotCreateOrUpdateObject(string typeName) => New(nameof(CannotCreateOrUpdateObject), "{0} could not be created or updated.", typeName);

            public static ProcessMessage CannotReadExistingData(string fieldName) => New(nameof(CannotReadExistingData), "The stored value of {0} could not be read.", fieldName);

            public static ProcessMessage CannotReadObject(string typeName) => New(nameof(CannotReadObject), "{0} could not be read.", typeName);

            public static ProcessMessage ClientIdInvalid => New(nameof(ClientIdInvalid), "The client id is no client number.");

            /// <summary>
            /// The text is passed as an argument to "{0}" rather than used as the format, so braces
            /// inside an engine message are printed as they are instead of causing a
            /// FormatException.
            /// </summary>
            public static ProcessMessage CppException(string text) => New(nameof(CppException), "{0}", text);

            /// <summary>
            /// Both arguments are inserted as values, so braces in dataPath or text are safe here
            /// as well. For example, ("D:\\x", "locked") gives "Data path D:\\x: locked".
            /// </summary>
            public static ProcessMessage DataPathError(string dataPath, string text) => New(nameof(DataPathError), "Data path {0}: {1}", dataPath, text);

            public static ProcessMessage DataPathNotFound(string dataPath) => New(nameof(DataPathNotFound), "Data path {0} could not be opened.", dataPath);

            public static ProcessMessage DateOfEmergenceChanged => New(nameof(DateOfEmergenceChanged), "The date of emergence of a stored record cannot be changed.");

            public static ProcessMessage DeleteUnsuccessful => New(nameof(DeleteUnsuccessful), "The object could not be deleted.");

            /// <summary>
            /// The quotes make an empty value visible. For example, "" gives "'' is no known
            /// value." rather than a sentence with a gap.
            /// </summary>
            public static ProcessMessage EnumNotFound(string value) => New(nameof(EnumNotFound), "'{0}' is no known value.", value);

            public static ProcessMessage FieldCouldNotBeSet(string fieldName) => New(nameof(FieldCouldNotBeSet), "Field {0} could not be set.", fieldName);

            public static ProcessMessage FieldDoesNotExist(string fieldName) => New(nameof(FieldDoesNotExist), "Field {0} does not exist.", fieldName);

            public static ProcessMessage FieldIsReadOnly(string fieldName) => New(nameof(FieldIsReadOnly), "Field {0} is read-only.", fieldName);

            /// <summary>
            /// A null type gives "The request has no ." because the name is read with a
            /// null-conditional operator.
            /// </summary>
            public static ProcessMessage HierarchyElementNotFound(System.Type type) => New(nameof(HierarchyElementNotFound), "The request has no {0}.", type?.Name);

            /// <summary>
            /// The placeholders are reordered against the arguments. For example, ("Client",
            /// "Employee", "7", "9") gives "The id 9 of Employee differs from the id 7 of its
            /// Client."
            /// </summary>
            public static ProcessMessage IdMismatch(string parentTypeName, string typeName, string parentId, string id) => New(nameof(IdMismatch), "The id {3} of {1} differs from the id {2} of its {0}.", parentTypeName, typeName, parentId, id);

            public static ProcessMessage IdMustNotBeSet => New(nameof(IdMustNotBeSet), "A new object must not have an id.");

            public static ProcessMessage IdNotValid => New(nameof(IdNotValid), "The id is not valid.");

            public static ProcessMessage InvalidBatchList => New(nameof(InvalidBatchList), "The batch type has no BatchList array.");

            public static ProcessMessage InvalidBatchObjectType => New(nameof(InvalidBatchObjectType), "The batch type is no batch object.");

            /// <summary>
            /// The field comes before the class in the text. For example, (12, 5050) gives "Field
            /// 5050 of class 12 could not be read."
            /// </summary>
            public static ProcessMessage InvalidFieldId(int classId, int fieldId) => New(nameof(InvalidFieldId), "Field {1} of class {0} could not be read.", classId, fieldId);

            public static ProcessMessage InvalidFieldIdGlobal(int fieldId) => New(nameof(InvalidFieldIdGlobal), "Field {0} is unknown to the payroll engine.", fieldId);

            public static ProcessMessage InvalidHistDate(string typeName, string value) => New(nameof(InvalidHistDate), "The history date '{1}' of {0} is not valid.", typeName, value);

            public static ProcessMessage InvalidReferenceDate(string value) => New(nameof(InvalidReferenceDate), "The reference date '{0}' is no date yyyy-MM-dd.", value);

            public static ProcessMessage InvalidSpecialConnectionKey(string attriplex) => New(nameof(InvalidSpecialConnectionKey), "The source {0} of a connection value is unknown.", attriplex);

            public static ProcessMessage InvalidTypeFromTorderelConnect => New(nameof(InvalidTypeFromTorderelConnect), "The resource type is no service-bus object.");

            public static ProcessMessage MalformedDataPathList => New(nameof(MalformedDataPathList), "A single-client request names more than one client.");

            public static ProcessMessage MalformedObjectId(string objectId) => New(nameof(MalformedObjectId), "'{0}' is no valid object id.", objectId);

            public static ProcessMessage MandatoryFieldIsMissing(string fieldName) => New(nameof(MandatoryFieldIsMissing), "Mandatory field {0} is missing.", fieldName);

            public static ProcessMessage MissingField(string fieldName) => New(nameof(MissingField), "Field {0} is missing.", fieldName);

            public static ProcessMessage MultipleKeySegmentsNotSupported => New(nameof(MultipleKeySegmentsNotSupported), "The pers-agg has a key that is not supported.");

            /// <summary>
            /// A null clientNumber formats as empty, so the text reads "Client  has no central id."
            /// </summary>
            public static ProcessMessage NoCentralGuidForClient(int? clientNumber) => New(nameof(NoCentralGuidForClient), "Client {0} has no central id.", clientNumber);

            public static ProcessMessage NoHistoricalEntriesFound(string typeName) => New(nameof(NoHistoricalEntriesFound), "{0} has no history entry for the reference date.", typeName);

            public static ProcessMessage NoKeySegmentFound => New(nameof(NoKeySegmentFound), "The pers-agg has no key.");

            public static ProcessMessage NotImplemented(string text) => New(nameof(NotImplemented), "Not implemented: {0}", text);

            public static ProcessMessage NotValid(string typeName) => New(nameof(NotValid), "{0} is not valid.", typeName);

            /// <summary>
            /// Both ObjectNotFound overloads use the same Id, so a receiver cannot tell from the Id
            /// whether an object id was named.
            /// </summary>
            public static ProcessMessage ObjectNotFound(string typeName) => New(nameof(ObjectNotFound), "{0} was not found.", typeName);

            public static ProcessMessage ObjectNotFound(string typeName, string id) => New(nameof(ObjectNotFound), "{0} {1} was not found.", typeName, id);

            public static ProcessMessage ObjectToWriteNotComplete => New(nameof(ObjectToWriteNotComplete), "The object to write is not complete.");

            /// <summary>
            /// The names are joined when the message is built, so a lazy sequence is enumerated
            /// once at that point. For example, ["A", "B"] gives "One of the fields A, B could not
            /// be set."; a null sequence makes string.Join throw ArgumentNullException.
            /// </summary>
            public static ProcessMessage OneOfFieldsCouldNotBeSet(IEnumerable<string> fieldNames) => New(nameof(OneOfFieldsCouldNotBeSet), "One of the fields {0} could not be set.", string.Join(", ", fieldNames));

            public static ProcessMessage OneOrMoreMandatoryFieldsAreMissing => New(nameof(OneOrMoreMandatoryFieldsAreMissing), "One or more mandatory fields are missing.");

            public static ProcessMessage OwnerIdNotSetForConnection(int classId, string attriplex) => New(nameof(OwnerIdNotSetForConnection), "Connection {1} (class {0}) has no owner.", classId, attriplex);

            public static ProcessMessage PersAggNotFound(string persAggName) => New(nameof(PersAggNotFound), "The request has no pers-agg {0}.", persAggName);

            public static ProcessMessage ReferenceDateMissing => New(nameof(ReferenceDateMissing), "The reference date is missing.");

            public static ProcessMessage ReferenceDateMustNotBeSet => New(nameof(ReferenceDateMustNotBeSet), "The request must not have a reference date.");

            public static ProcessMessage SaveUnsuccessful => New(nameof(SaveUnsuccessful), "The object could not be saved.");

            /// <summary>
            /// Both the property and the value may be null; the value then shows as '' and its type
            /// name as empty. For example, (Age, "x") gives "Value 'x' (String) does not fit Age."
            /// </summary>
            public static ProcessMessage TypeMismatch(PropertyInfo property, object value) => New(nameof(TypeMismatch), "Value '{1}' ({2}) does not fit {0}.", property?.Name, value, value?.GetType().Name);

            /// <summary>
            /// As with CppException, the text is only an argument, so its braces are never read as
            /// placeholders.
            /// </summary>
            public static ProcessMessage UnknownExceptionCause(string text) => New(nameof(UnknownExceptionCause), "{0}", text);

            public static ProcessMessage WoorDeinitError(string text) => New(nameof(WoorDeinitError), "The payroll engine could not be released: {0}", text);

            public static ProcessMessage WoorInitError(string text) => New(nameof(WoorInitError), "The payroll engine could not be set up: {0}", text);

            /// <summary>
            /// Every member funnels through here, so a change to the Id, the default severity or
            /// the formatting culture applies to all messages at once. A placeholder whose index
            /// exceeds args.Length throws FormatException at the call site.
            /// </summary>
            private static ProcessMessage New(string id, string format, params object[] args)
            {
                // InvariantCulture keeps numbers such as class and field ids in the same form on
                // every machine, whatever the thread's culture.
                return new ProcessMessage
                {
                    Id = id,
                    Severity = Severity.Error,
                    Description = string.Format(CultureInfo.InvariantCulture, format, args)
                };
            }
        }
    }
}
