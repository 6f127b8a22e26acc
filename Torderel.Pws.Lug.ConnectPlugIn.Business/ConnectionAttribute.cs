/*
 * Writes one connection field and its editable sub-fields into the payroll back end. The
 * constructor wraps each editable sub-attribute as a StandardAttribute, and the mandatory and
 * any-value checks simply ask those wrappers. Set finds the business object named by the
 * attribute's AttriplexRoot in the request hierarchy, builds the update with
 * GetConnectionUpdateInfo and sends it through SetConnection. A failed call becomes a
 * TechnicalException that names the sub-fields. The update holds an optional owner id, one entry
 * per submitted sub-field and one entry per special attribute, whose value is copied from a field
 * of the owning attribute or owner group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.MOFL;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// Acts as a composite: it has no field of its own and writes through the sub-attributes it
    /// holds.
    /// </summary>
    internal sealed class ConnectionAttribute : WriteableAttribute
    {
        /// <summary>
        /// The connection metadata: its sub-attributes, its special attributes, the parent class
        /// and the kind of special connection.
        /// </summary>
        private readonly StimMetaConnectionAttribute stimMetaConnectionAttribute;
        /// <summary>
        /// Wrappers for the editable sub-attributes only, filled once in the constructor and never
        /// changed afterwards.
        /// </summary>
        private readonly List<WriteableAttribute> attributeList;

        public ConnectionAttribute(StimMetaConnectionAttribute stimMetaConnectionAttribute)
        {
            StimMetaAttribute = stimMetaConnectionAttribute.Base;
            this.stimMetaConnectionAttribute = stimMetaConnectionAttribute;
            attributeList = new List<WriteableAttribute>();
            // Non-editable sub-attributes are left out, so they are never written and never count
            // toward the mandatory or any-value checks.
            foreach (var stimMetaAttribute in stimMetaConnectionAttribute.SubAttributeArray.Where(a => a.IsEditable))
            {
                attributeList.Add(new StandardAttribute(stimMetaAttribute));
            }
        }

        public override bool HasAllMandatoryValues(ValueDictionary valueDictionary)
        {
            // With no editable sub-attributes, All returns true, so an empty connection never
            // blocks a request as missing mandatory values.
            return attributeList.All(attribute => attribute.HasAllMandatoryValues(valueDictionary));
        }

        public override bool HasAnyValue(ValueDictionary valueDictionary)
        {
            // With no editable sub-attributes, Any returns false.
            return attributeList.Any(attribute => attribute.HasAnyValue(valueDictionary));
        }

        public override void Set(RequestContext requestContext)
        {
            // The target record is the hierarchy element whose name matches the connection's
            // AttriplexRoot.
            var hierarchyElement = requestContext.BusinessObjectHierarchy.GetHierarchyElementByName(
                stimMetaConnectionAttribute.Base.AttriplexRoot);
            // When that element has no handle, the method returns without writing anything and
            // without raising an error.
            if (hierarchyElement.PersAggHandleIsEmpty)
            {
                return;
            }
            var authorizationHandle = hierarchyElement.PersAggHandle;

            // Throws when the connection has no editable sub-field to write.
            if (attributeList.Count == 0)
            {
                throw new TechnicalException(GeneralConstants.Messages.FieldCouldNotBeSet(requestContext.ValueDictionary.GetFieldName(FieldId)));
            }

            var connectionUpdateInfo = GetConnectionUpdateInfo(requestContext);

            // The silent check intensity is passed to the back end, and any result other than
            // WRAP_CIEL_OK is turned into an exception.
            if (requestContext.CielMainService.SetConnection(authorizationHandle, connectionUpdateInfo, OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.CIL_WRAP_CHECK_SILENT_ERROR_FRE)) != CIELDefines.WRAP_CIEL_OK)
            {
                if (FieldId != UndefinedFieldId)
                {
                    throw new TechnicalException(GeneralConstants.Messages.OneOfFieldsCouldNotBeSet(attributeList.Select(a => requestContext.ValueDictionary.GetFieldName(a.FieldId))));
                }
                else
                {
                    // The error message lists the names of all sub-fields, collected through
                    // FieldIds.
                    throw new TechnicalException(GeneralConstants.Messages.OneOfFieldsCouldNotBeSet(FieldIds.Select(requestContext.ValueDictionary.GetFieldName)));
                }
            }
        }

        public CDLCIEL_ConnectionUpdateInfo GetConnectionUpdateInfo(RequestContext requestContext)
        {
            // The container is created first so that its selection type and change flag are fixed
            // before any entries are added.
            var updateInfo = CreateConnectionUpdateInfo();

            // An owner id is sent only when the metadata names a parent class.
            if (!string.IsNullOrEmpty(stimMetaConnectionAttribute.ParentClass))
            {
                var ownerId = string.Empty;
                // The first hierarchy element whose MetaPersAgg name equals ParentClass supplies
                // the owner id, read from its SetAttriplex attribute.
                foreach (var businessObjectHierarchyElement in requestContext.BusinessObjectHierarchy)
                {
                    if (businessObjectHierarchyElement.MetaPersAgg.Name == stimMetaConnectionAttribute.ParentClass)
                    {
                        requestContext.CielMainService.GetAttribute(businessObjectHierarchyElement.PersAggHandle, stimMetaConnectionAttribute.SetAttriplex, out ownerId);
                        break;
                    }
                }
                // If no element matches, or the value read is empty, ownerId stays empty and the
                // update is refused.
                if (string.IsNullOrEmpty(ownerId))
                {
                    throw new TechnicalException(GeneralConstants.Messages.OwnerIdNotSetForConnection(ClassId, Attriplex));
                }
                // For example, with owner id "42", at least one non-null sub-field value sends
                // ownerId "42", and all null values send an empty ownerId.
                updateInfo.AddUpdateInfo(
                    attributeList.Any(x => requestContext.ValueDictionary[x.FieldId] != null) ? 
                        CDLCIEL_UpdateInfo.CreateInstance("ownerId", ownerId) :
                        CDLCIEL_UpdateInfo.CreateInstance("ownerId", string.Empty)
                );
            }

            foreach (var writeableAttribute in attributeList)
            {
                if (!requestContext.ValueDictionary.TryGetValue(writeableAttribute.FieldId, out var objectValue))
                {
                    // ignore this field
                    // the field will not be set
                    continue;
                }

                // Enum values are converted to the back-end representation with the
                // sub-attribute's class id before formatting. A null value reaches ConvToPws as
                // null.
                if (WriteableAttribute.IsEnum(writeableAttribute.StimMetaAttribute))
                {
                    objectValue = EnumConversion.ConvToPws(objectValue?.ToString(), writeableAttribute.ClassId);
                }

                // A value that cannot be formatted for its class id raises a ConceptualException
                // that names the field.
                if (!GetFormattedStringValue(objectValue, writeableAttribute.ClassId, out var stringValue))
                {
                    throw new ConceptualException(GeneralConstants.Messages.FieldCouldNotBeSet(requestContext.ValueDictionary.GetFieldName(writeableAttribute.FieldId)));
                }

                // Each entry is keyed by the sub-attribute's Attriplex.
                updateInfo.AddUpdateInfo(CDLCIEL_UpdateInfo.CreateInstance(writeableAttribute.Attriplex, stringValue));
            }

            var specialAttributes = stimMetaConnectionAttribute.SpecialattributeArray;
            var ownerGroup = stimMetaConnectionAttribute.Base.GetOwnerGroup();

            var referenceObjectAttribute = stimMetaConnectionAttribute.Base.GetOwnerAttribute();
            var referenceObjectAttributeSubAttributes = referenceObjectAttribute?.SubAttributeArray;

            // Each special attribute copies a value into DestAttriplex. SrcAttplx1 picks a source
            // attribute and SrcAttplx2 picks one of its sub-attributes.
            foreach (var stimMetaSpecialAttribute in specialAttributes)
            {
                StimMetaAttribute objectAttribute = null;
                // The owner attribute's own sub-attributes are searched first. The owner group is
                // searched only when they give no match.
                if (referenceObjectAttributeSubAttributes != null)
                {
                    foreach (var attribute in referenceObjectAttributeSubAttributes)
                    {
                        if (string.Equals(attribute.Attriplex, stimMetaSpecialAttribute.SrcAttplx1))
                        {
                            objectAttribute = attribute;
                            break;
                        }
                    }
                }

                if (objectAttribute == null)
                {
                    objectAttribute = ownerGroup?.FindAttributeByAttriplex(stimMetaSpecialAttribute.SrcAttplx1, true);
                }
                
                // A special attribute whose source cannot be found in either place stops the whole
                // update.
                if (objectAttribute == null)
                {
                    throw new TechnicalException(
                        GeneralConstants.Messages.InvalidSpecialConnectionKey(stimMetaSpecialAttribute.SrcAttplx1));
                }
                
                var objectAttributes = objectAttribute.SubAttributeArray.ToList();

                // First throws InvalidOperationException when no sub-attribute has SrcAttplx2. If
                // that field was not submitted, TryGetValue leaves objectValue null.
                requestContext.ValueDictionary.TryGetValue(objectAttributes
                    .First(x => x.Attriplex == stimMetaSpecialAttribute.SrcAttplx2).FieldId, out var objectValue);

                if (WriteableAttribute.IsEnum(objectAttribute))
                {
                    objectValue = EnumConversion.ConvToPws(objectValue?.ToString(), objectAttribute.AttributeClassId);
                }

                // Formatting uses the class id of the matching SrcAttplx2 sub-attribute.
                if (!GetFormattedStringValue(objectValue, objectAttributes
                    .First(x => x.Attriplex == stimMetaSpecialAttribute.SrcAttplx2).AttributeClassId, out
                    var stringValue))
                {
                    throw new ConceptualException(GeneralConstants.Messages.FieldCouldNotBeSet(requestContext.ValueDictionary.GetFieldName(objectAttribute.FieldId)));
                }

                updateInfo.AddUpdateInfo(CDLCIEL_UpdateInfo.CreateInstance(stimMetaSpecialAttribute.DestAttriplex, stringValue));
            }

            return updateInfo;
        }

        private CDLCIEL_ConnectionUpdateInfo CreateConnectionUpdateInfo()
        {
            // Defaults used for any connection kind not named below: select all, with no change
            // flag.
            var sel = CDLCIEL_ConnectionUpdateInfo.ESelectionType.CIL_WRAP_CONNECT_SELECT_ALL;
            var chg = false;

            // The listed connection kinds switch to context or single selection, and the three
            // change kinds also set the change flag.
            switch (stimMetaConnectionAttribute.SpecialConnection)
            {
                case StimMetaConnectionAttribute.ESpecialConnection.CIL_CTRL_LUG_CONNECT_IDWITHSELECTION:
                    sel = CDLCIEL_ConnectionUpdateInfo.ESelectionType.CIL_WRAP_CONNECT_SELECT_CONTEXT;
                    break;
                case StimMetaConnectionAttribute.ESpecialConnection.CIL_CTRL_LUG_CONNECT_IDWITHSELECTION_CHANGE:
                    sel = CDLCIEL_ConnectionUpdateInfo.ESelectionType.CIL_WRAP_CONNECT_SELECT_CONTEXT;
                    chg = true;
                    break;
                case StimMetaConnectionAttribute.ESpecialConnection.CIL_CTRL_LUG_CONNECT_IDWITHSELECTION_CHG:
                    sel = CDLCIEL_ConnectionUpdateInfo.ESelectionType.CIL_WRAP_CONNECT_SELECT_CONTEXT;
                    chg = true;
                    break;
                case StimMetaConnectionAttribute.ESpecialConnection.CIL_CTRL_LUG_CONNECT_SETSELECTION:
                    sel = CDLCIEL_ConnectionUpdateInfo.ESelectionType.CIL_WRAP_CONNECT_SELECT_SINGLE;
                    break;
                case StimMetaConnectionAttribute.ESpecialConnection.CIL_CTRL_LUG_CONNECT_SPECIAL_CHG:
                    sel = CDLCIEL_ConnectionUpdateInfo.ESelectionType.CIL_WRAP_CONNECT_SELECT_CONTEXT;
                    chg = true;
                    break;
            }

            // The container is keyed by the connection's own Attriplex.
            return CDLCIEL_ConnectionUpdateInfo.CreateInstance(stimMetaConnectionAttribute.Base.Attriplex, sel, chg);
        }

        /// <summary>
        /// UndefinedFieldId marks this attribute as having no single field. FieldIds supplies the
        /// field ids of all its sub-attributes instead.
        /// </summary>
        public override int FieldId => UndefinedFieldId;
        public override IEnumerable<int> FieldIds => attributeList.SelectMany(a => a.FieldIds);

        public override int ClassId => StimMetaAttribute.AttributeClassId;

        public override string Attriplex => StimMetaAttribute.Attriplex;
    }
}
