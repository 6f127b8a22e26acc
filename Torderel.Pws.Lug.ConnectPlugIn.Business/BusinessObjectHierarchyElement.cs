/*
 * Resolves one business type, and optionally its configured sub-elements, to a record handle in
 * the hierarchical store, creating the record or a dated history entry when the request allows it.
 * Each element is prepared in a fixed order: CreateMetaPersAggAndValidateFilter finds the meta
 * aggregate, CreateFilter builds the selection filter and the key segment list, and
 * CreatePersAggHandle opens the handle. Sub-elements are added by
 * AddAllSubBusinessHierarchyElements and go through the same three steps, using the parent's
 * handle as their parent. History handling selects, or adds, the entry matching the request's
 * reference month. Missing records, missing history and store failures become conceptual or
 * technical exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.MOFL;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// One node of the hierarchy: it holds the meta aggregate, filter, key segments and opened
    /// handle for a type, plus its sub-elements, which are filled in through successive calls
    /// rather than at construction.
    /// </summary>
    internal sealed class BusinessObjectHierarchyElement
    {
        #region Public

        /// <summary>
        /// Takes the field id for the current request mode from the type's field info attribute.
        /// Only types that have a history attribute get a reference date field and sort index;
        /// without it ReferenceDateFieldId stays null and the element is not historical.
        /// </summary>
        public BusinessObjectHierarchyElement(Type dataType, RequestContext requestContext, string filterId)
        {
            DataType = dataType;
            FilterId = filterId;
            FieldId = LugEnvironment.LugFieldInfoProvider.GetLugFieldInfoAttribute(DataType).GetFieldIdForRequestMode(requestContext.RequestMode);
            var lugHistPersAgg = LugEnvironment.LugFieldInfoProvider.GetLugHistPersAggAttribute(DataType);
            if (lugHistPersAgg != null)
            {
                ReferenceDateFieldId = lugHistPersAgg.ReferenceDateFieldId;
                histPersAggSortIndex = lugHistPersAgg.HistPersAggSortIndex;
            }

            PersAggHandleIsEmpty = true;
            IsSubBusinessObjectHierarchyElement = false;
            WritableAttributesDictionary = new Dictionary<string, WriteableAttribute>();
            SubBusinessObjectList = new List<BusinessObjectHierarchyElement>();
        }

        /// <summary>
        /// Used only for sub-elements, whose field, reference date field and sort index come from a
        /// sub-aggregate attribute instead of the type's own attributes.
        /// </summary>
        private BusinessObjectHierarchyElement(Type dataType, string filterId, int fieldId, int? referenceDateFieldId,
            int? histPersAggSortIndex)
        {
            DataType = dataType;
            FilterId = filterId;
            FieldId = fieldId;
            ReferenceDateFieldId = referenceDateFieldId;
            this.histPersAggSortIndex = histPersAggSortIndex;

            PersAggHandleIsEmpty = true;
            IsSubBusinessObjectHierarchyElement = false;
            WritableAttributesDictionary = new Dictionary<string, WriteableAttribute>();
            SubBusinessObjectList = new List<BusinessObjectHierarchyElement>();
        }

        /// <summary>
        /// Null when neither the filter id nor the meta select filter produce text; may be swapped
        /// by the before-create hook in CreatePersAggHandle.
        /// </summary>
        public CDLCIEL_ResultsetFilter Filter { get; private set; }
        public StimMetaPersagg MetaPersAgg { get; private set; }
        public CDLCIEL_HandleAggHandle PersAggHandle { get; private set; }
        public Dictionary<string, WriteableAttribute> WritableAttributesDictionary { get; }
        public List<BusinessObjectHierarchyElement> SubBusinessObjectList { get; }

        /// <summary>
        /// Assigned only in CreateKeySegmentList, and both attriplex properties depend on it.
        /// </summary>
        private List<StimMetaKeySegment> KeySegmentList { get; set; }

        public int FieldId { get; }

        /// <summary>
        /// Cached after the first non-null lookup. Before the key segment list exists it returns
        /// null and nothing is cached, so a later call retries.
        /// </summary>
        public string FieldIdAttriplex
        {
            get
            {
                return fieldIdAttriplex ??
                       (fieldIdAttriplex = KeySegmentList?.Find(x => x.FieldId == FieldId).Attriplex);
            }
        }

        private int? ReferenceDateFieldId { get; }

        /// <summary>
        /// Unlike FieldIdAttriplex there is no null guard on the list, so this must not be read
        /// before CreateKeySegmentList has run; every history operation below reads it.
        /// </summary>
        private string ReferenceDateAttriplex
        {
            get
            {
                return referenceDateAttriplex ??
                       (referenceDateAttriplex =
                           KeySegmentList.Find(x => x.FieldId == ReferenceDateFieldId).Attriplex);
            }
        }

        private bool IsHistorical => ReferenceDateFieldId != null;

        /// <summary>
        /// Sub-elements carry their own index; elements built by the public constructor leave it
        /// null and look the type's history attribute up again on each read.
        /// </summary>
        private int HistPersAggSortIndex =>
            histPersAggSortIndex ??
            LugEnvironment.LugFieldInfoProvider.GetLugHistPersAggAttribute(DataType).HistPersAggSortIndex;

        public Type DataType { get; }

        public string FilterId { get; }

        public bool PersAggHandleIsEmpty { get; private set; }

        private bool IsSubBusinessObjectHierarchyElement { get; set; }

        /// <summary>
        /// Throws if the meta tree has no attribute with FieldId. Otherwise it takes the aggregate
        /// owning the attribute's root and checks FilterId against the attribute's class, so
        /// MetaPersAgg is set before the filter is validated.
        /// </summary>
        public void CreateMetaPersAggAndValidateFilter(StimMetaGroup stimMetaTree)
        {
            var field = stimMetaTree.FindAttributeByFieldId(FieldId);
            if (field == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidFieldIdGlobal(FieldId));
            }
            MetaPersAgg = field.GetOwnerGroup().GetMetaPersAgg(field.AttriplexRoot);
            DataProviderBase.ValidateField(FilterId, field.AttributeClassId, "Id");
        }

        /// <summary>
        /// The extension facade receives CreateStandardFilter as a callback for the default filter.
        /// The meta select filter is then appended in parentheses, and " und " is inserted only
        /// when FilterId is non-empty. For example, FilterId 42 with select filter X gives "(A =
        /// '42') und (X)", where A is the key attriplex; an empty FilterId gives just "(X)".
        /// </summary>
        public void CreateFilter(RequestContext requestContext)
        {
            var filterString = requestContext.ExtensionsFacade.CreateSelectFilter(MetaPersAgg.ClassId, FilterId,
                CreateStandardFilter);
            if (!string.IsNullOrEmpty(MetaPersAgg.SelectFilter))
            {
                if (!string.IsNullOrEmpty(FilterId))
                {
                    filterString += " und ";
                }
                filterString += "(" + MetaPersAgg.SelectFilter + ")";
            }
            // An empty combined string leaves Filter null, and that null is passed on to the store
            // when the handle is created.
            Filter = string.IsNullOrEmpty(filterString) ? null : CDLCIEL_StrResultsetFilter.CreateInstance(filterString);
        }

        /// <summary>
        /// Builds the key segment list as a side effect, so the attriplex lookups only work once
        /// this callback has been invoked.
        /// </summary>
        private string CreateStandardFilter()
        {
            CreateKeySegmentList();
            var filterString = string.Empty;
            if (!string.IsNullOrEmpty(FilterId))
            {
                // InvariantCulture keeps the filter text independent of the thread culture; the id
                // is placed between single quotes as given.
                filterString = string.Format(CultureInfo.InvariantCulture, "({0} = '{1}')", FieldIdAttriplex, FilterId);
            }
            return filterString;
        }

        /// <summary>
        /// Rules: at least one segment and a non-null first one; at most two; and when there are
        /// two, each must be the field id or the reference date field. A single segment is accepted
        /// whatever its field id, while a pair such as [FieldId, some other field] throws.
        /// </summary>
        private void CreateKeySegmentList()
        {
            var selectKeySegments = MetaPersAgg.GetSelectkeySegmentArray().ToList();
            if (selectKeySegments.Count == 0 || selectKeySegments[0] == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.NoKeySegmentFound);
            }
            if ((selectKeySegments.Count == 2 && selectKeySegments[0].FieldId != FieldId &&
                 selectKeySegments[0].FieldId != ReferenceDateFieldId) ||
                (selectKeySegments.Count == 2 && selectKeySegments[1].FieldId != FieldId &&
                 selectKeySegments[1].FieldId != ReferenceDateFieldId) ||
                (selectKeySegments.Count > 2))
            {
                throw new TechnicalException(GeneralConstants.Messages.MultipleKeySegmentsNotSupported);
            }
            KeySegmentList = selectKeySegments;
        }

        /// <summary>
        /// Opens a handle for this aggregate under parentHandle. In create mode it selects a new
        /// record, and for historical types it positions on the entry for the reference month,
        /// adding one when needed. isTargetPersAgg marks the element the request is aimed at;
        /// sub-elements always pass false.
        /// </summary>
        public void CreatePersAggHandle(CDLCIEL_HandleAggHandle parentHandle, RequestContext requestContext,
            bool isTargetPersAgg)
        {
            var newPersAggHandle = CDLCIEL_HandleAggHandle.CreateInstance();
            string attriplex = null;
            if (!string.IsNullOrEmpty(MetaPersAgg.SetAttriplex))
            {
                attriplex = MetaPersAgg.SetAttriplex;
            }
            // The hook may replace the attriplex, filter or parent; the store call below uses the
            // values from these params, not the originals.
            var createNewPersAggHandleEventArgs = new GenericExtensions.BeforeCreateNewPersAggHandleParams
            {
                Attriplex = attriplex,
                PersAggFilter = Filter,
                ParentHandle = parentHandle
            };
            requestContext.ExtensionsFacade.BeforeCreateNewPersAggHandle(MetaPersAgg.ClassId,
                createNewPersAggHandleEventArgs);
            // When the hook supplies a different filter, the old one is disposed and the new one
            // stored, so Filter always refers to the instance actually used.
            if (!ReferenceEquals(Filter, createNewPersAggHandleEventArgs.PersAggFilter))
            {
                Filter?.Dispose();
                Filter = createNewPersAggHandleEventArgs.PersAggFilter;
            }


            var result = requestContext.CielMainService.CreateNewPersAgg((ushort)MetaPersAgg.ClassId, createNewPersAggHandleEventArgs.PersAggFilter, createNewPersAggHandleEventArgs.ParentHandle, createNewPersAggHandleEventArgs.Attriplex, null, newPersAggHandle, CIELDefines.WRAP_CIEL_DEFAULT_SORT_KEY);
            if (result == CIELDefines.WRAP_CIEL_OK)
            {
                // Requires the mode to be exactly Create. Combined modes that include Create are
                // handled later only if the lookup returns EOF.
                if (isTargetPersAgg && requestContext.RequestMode == RequestModes.Create)
                {
                    result = requestContext.CielMainService.SelectNew(newPersAggHandle);
                    if (result != CIELDefines.WRAP_CIEL_OK)
                    {
                        throw new ConceptualException(GeneralConstants.Messages.CannotCreateObject(DataType.Name));
                    }
                    if (IsHistorical)
                    {
                        InitNewHist(requestContext, newPersAggHandle);
                    }
                    InitNew(requestContext, newPersAggHandle);
                }
                else if (IsHistorical)
                {
                    // Update on a historical target: an entry with an empty reference date just
                    // gets the date written, and result stays OK. Otherwise the entry for the
                    // reference month is reselected.
                    if (isTargetPersAgg && (requestContext.RequestMode & RequestModes.Update) != 0)
                    {
                        if (IsNullHistEntry(requestContext, newPersAggHandle))
                        {
                            InitNewHist(requestContext, newPersAggHandle);
                        }
                        else
                        {
                            result = ReselectHist(requestContext, newPersAggHandle);
                        }
                        // No entry to reselect, so a new record is selected and initialised. If
                        // SelectNew fails, the non-OK result is thrown further down.
                        if (result == CIELDefines.WRAP_CIEL_EOF)
                        {
                            result = requestContext.CielMainService.SelectNew(newPersAggHandle);
                            if (result == CIELDefines.WRAP_CIEL_OK)
                            {
                                InitNewHist(requestContext, newPersAggHandle);
                                InitNew(requestContext, newPersAggHandle);
                            }
                        }
                        else if (result == CIELDefines.WRAP_CIEL_OK)
                        {
                            // An entry was found but belongs to another month, so a new history
                            // entry dated with the reference month is added.
                            if (!ReferenceDateEqualsHistDate(requestContext, newPersAggHandle))
                            {
                                result = AddNewHistEntry(requestContext, newPersAggHandle);
                                if (result != CIELDefines.WRAP_CIEL_OK)
                                {
                                    throw new TechnicalException(GeneralConstants.Messages.CannotAddHistoricalEntry(DataType.Name));
                                }
                            }
                        }
                    }
                    else if (!isTargetPersAgg ||
                             (requestContext.RequestMode & RequestModes.Delete) == 0)
                    {
                        result = ReselectHist(requestContext, newPersAggHandle);
                        // A read stays on the entry valid at the reference date; only a write adds
                        // an entry dated with the reference month.
                        if (result == CIELDefines.WRAP_CIEL_OK && (requestContext.RequestMode & RequestModes.Read) == 0 &&
                            !ReferenceDateEqualsHistDate(requestContext, newPersAggHandle))
                        {
                            result = AddNewHistEntry(requestContext, newPersAggHandle);
                            if (result != CIELDefines.WRAP_CIEL_OK)
                            {
                                throw new TechnicalException(GeneralConstants.Messages.CannotAddHistoricalEntry(DataType.Name));
                            }
                        }
                    }
                    // Both checks run after every historical branch, so an EOF or error left by
                    // any of them ends the request here.
                    if (result == CIELDefines.WRAP_CIEL_EOF)
                    {
                        throw new ConceptualException(GeneralConstants.Messages.NoHistoricalEntriesFound(DataType.Name));
                    }
                    if (result != CIELDefines.WRAP_CIEL_OK)
                    {
                        throw new ConceptualException(requestContext.RequestMode == RequestModes.Read
                            ? GeneralConstants.Messages.CannotReadObject(DataType.Name)
                            : GeneralConstants.Messages.CannotCreateOrUpdateObject(DataType.Name));

                    }
                }

                // Reached for every successful open, including non-historical reads where the
                // handle is kept as created.
                PersAggHandle = newPersAggHandle;
                PersAggHandleIsEmpty = false;
                AfterCreateNewPersAggHandle(requestContext);
            }
            else
            {
                // EOF from the initial lookup means no matching record exists.
                if (result == CIELDefines.WRAP_CIEL_EOF)
                {
                    // A missing historical sub-record is created with the reference date. A
                    // missing plain sub-record leaves the element empty instead of failing.
                    // Neither path calls the after-create hook.
                    if (IsSubBusinessObjectHierarchyElement)
                    {
                        if (IsHistorical)
                        {
                            result = requestContext.CielMainService.SelectNew(newPersAggHandle);
                            if (result != CIELDefines.WRAP_CIEL_OK)
                            {
                                throw new ConceptualException(GeneralConstants.Messages.CannotCreateObject(DataType.Name));
                            }
                            InitNewHist(requestContext, newPersAggHandle);
                            InitNew(requestContext, newPersAggHandle);
                            PersAggHandle = newPersAggHandle;
                            PersAggHandleIsEmpty = false;
                        }
                        else
                        {
                            PersAggHandle = null;
                            PersAggHandleIsEmpty = true;
                        }
                    }
                    else
                    {
                        // Here any mode containing the Create flag qualifies, unlike the exact
                        // test above.
                        if (isTargetPersAgg && (requestContext.RequestMode & RequestModes.Create) != 0)
                        {
                            result = requestContext.CielMainService.SelectNew(newPersAggHandle);
                            if (result != CIELDefines.WRAP_CIEL_OK)
                            {
                                throw new ConceptualException(GeneralConstants.Messages.CannotCreateObject(DataType.Name));
                            }

                            if (IsHistorical)
                            {
                                InitNewHist(requestContext, newPersAggHandle);
                            }

                            InitNew(requestContext, newPersAggHandle);
                            PersAggHandle = newPersAggHandle;
                            PersAggHandleIsEmpty = false;
                            AfterCreateNewPersAggHandle(requestContext);
                        }
                        else
                        {
                            // The not-found message includes the id only when there was one to
                            // look for.
                            if (string.IsNullOrEmpty(FilterId))
                            {
                                throw new ConceptualException(GeneralConstants.Messages.ObjectNotFound(DataType.Name));
                            }
                            throw new ConceptualException(GeneralConstants.Messages.ObjectNotFound(DataType.Name,
                                FilterId));
                        }
                    }
                }
                else
                {
                    // Any other store result is a technical failure; the message depends on
                    // whether the mode is exactly Read.
                    throw new TechnicalException(requestContext.RequestMode == RequestModes.Read
                        ? GeneralConstants.Messages.CannotReadObject(DataType.Name)
                        : GeneralConstants.Messages.CannotCreateOrUpdateObject(DataType.Name));
                }
            }
        }

        private void AfterCreateNewPersAggHandle(RequestContext requestContext)
        {
            requestContext.ExtensionsFacade.AfterCreateNewPersAggHandle(MetaPersAgg.ClassId, PersAggHandle);
        }

        /// <summary>
        /// Selects the history entry for the request's reference month, formatted by the store date
        /// helper, using a key built from the aggregate class id and the history sort index. The
        /// casts to ushort and byte need both values to fit those ranges.
        /// </summary>
        private int ReselectHist(RequestContext requestContext, CDLCIEL_HandleAggHandle handle)
        {
            var updateInfo = CDLCIEL_UpdateInfo.CreateInstance(ReferenceDateAttriplex,
                DataProviderBase.ConvertMonthOfEmergenceToLugOflString(requestContext.ReferenceDate));
            // ReSharper disable once CSharpWarnings::CS0618
            var histPersAggIndexOm = OMKeyId.CreateInstance((ushort)MetaPersAgg.ClassId, (byte)HistPersAggSortIndex);
            var result = requestContext.CielMainService.SelectHistFilterMulti(handle, updateInfo, null, histPersAggIndexOm);
            updateInfo.Dispose();
            histPersAggIndexOm.Dispose();
            return result;
        }

        /// <summary>
        /// Writes the filter id into the key field of a freshly selected record. Sub-elements have
        /// no filter id, so for them this does nothing.
        /// </summary>
        private void InitNew(RequestContext requestContext, CDLCIEL_HandleAggHandle handle)
        {
            if (!string.IsNullOrEmpty(FilterId))
            {
                requestContext.CielMainService.SetAttribute(handle, FieldIdAttriplex, FilterId, OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.Default));
            }
        }

        /// <summary>
        /// Stamps the current entry with the reference month in the store's string format.
        /// </summary>
        private void InitNewHist(RequestContext requestContext, CDLCIEL_HandleAggHandle handle)
        {
            requestContext.CielMainService.SetAttribute(handle, ReferenceDateAttriplex, DataProviderBase.ConvertMonthOfEmergenceToLugOflString(requestContext.ReferenceDate), OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.Default));
        }

        /// <summary>
        /// Checks if the reference date in this handle is null, or not set.
        /// </summary>
        /// <param name="requestContext">The current request context</param>
        /// <param name="handle">The CDLCIEL_HandleAggHandle</param>
        /// <returns><c>true</c>, if the reference date is empty, else <c>false</c>.</returns>
        private bool IsNullHistEntry(RequestContext requestContext, CDLCIEL_HandleAggHandle handle)
        {
            string referenceDateAttributeValue;
            // A failed read returns false, so the update path reselects the entry instead of
            // treating it as empty.
            var result = requestContext.CielMainService.GetAttribute(handle, ReferenceDateAttriplex,out referenceDateAttributeValue);
            if (result != CIELDefines.WRAP_CIEL_OK)
            {
                return false;
            }
            return string.IsNullOrEmpty(referenceDateAttributeValue);
        }

        /// <summary>
        /// Compares the historical date (reference date) in the given CDLCIEL_HandleAggHandle to the reference date in the RequestContext
        /// </summary>
        /// <param name="requestContext">The current request context</param>
        /// <param name="handle">The CDLCIEL_HandleAggHandle to compare to</param>
        /// <returns><c>true</c>, if the historical date equal to the reference date, else <c>false</c></returns>
        private bool ReferenceDateEqualsHistDate(RequestContext requestContext, CDLCIEL_HandleAggHandle handle)
        {
            string referenceDateAttributeValue;
            // A failed read and an unparsable value both raise the same invalid-date error with an
            // empty detail.
            var result = requestContext.CielMainService.GetAttribute(handle, ReferenceDateAttriplex,out referenceDateAttributeValue);
            if (result != CIELDefines.WRAP_CIEL_OK)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidHistDate(DataType.Name, string.Empty));
            }
            DateTime histDate;
            if (!DataProviderBase.ConvertLugOflStringToMonthOfEmergence(referenceDateAttributeValue, out histDate))
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidHistDate(DataType.Name, string.Empty));
            }
            // Only a helper result of 0 counts as equal; any other result leads the callers to add
            // a new history entry.
            return DataProviderBase.CompareDatesByMonth(histDate, (DateTime)requestContext.ReferenceDate) == 0;
        }

        /// <summary>
        /// Adds a new historical entry to the given CDLCIEL_HandleAggHandle, setting the date in the RequestContext as reference date.
        /// </summary>
        /// <param name="requestContext">The current request context.</param>
        /// <param name="handle">The CDLCIEL_HandleAggHandle</param>
        private int AddNewHistEntry(RequestContext requestContext, CDLCIEL_HandleAggHandle handle)
        {
            var updateInfo = CDLCIEL_UpdateInfo.CreateInstance(ReferenceDateAttriplex,
                DataProviderBase.ConvertMonthOfEmergenceToLugOflString(requestContext.ReferenceDate));
            // The update info is disposed right after the call, whatever the call returned.
            var result = requestContext.CielMainService.SelectNewHist(handle, updateInfo, OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.Default));
            updateInfo.Dispose();
            return result;
        }

        /// <summary>
        /// Creates one child per sub-aggregate attribute of DataType, with no filter id, and flags
        /// it as a sub-element so that EOF handling creates or skips it rather than failing. The
        /// list is never cleared, so a second call appends duplicates.
        /// </summary>
        public void AddAllSubBusinessHierarchyElements()
        {
            var subPersAggAttributes = LugEnvironment.LugFieldInfoProvider.GetLugSubPersAggAttributes(DataType);
            foreach (var lugSubPersAggAttribute in subPersAggAttributes)
            {
                var tempBusinessHierarchyElement = new BusinessObjectHierarchyElement(DataType, null, lugSubPersAggAttribute.FieldId, lugSubPersAggAttribute.ReferenceDateFieldId, lugSubPersAggAttribute.HistPersAggIndex)
                {
                    IsSubBusinessObjectHierarchyElement = true
                };
                SubBusinessObjectList.Add(tempBusinessHierarchyElement);
            }
        }

        /// <summary>
        /// Must run before CreateSubPersAggFilter, because each child's filter reads its
        /// MetaPersAgg.
        /// </summary>
        public void CreateSubMetaPersAgg(StimMetaGroup stimMetaTree)
        {
            foreach (var subBusinessObjectHierarchyElement in SubBusinessObjectList)
            {
                subBusinessObjectHierarchyElement.CreateMetaPersAggAndValidateFilter(stimMetaTree);
            }
        }

        public void CreateSubPersAggFilter(RequestContext requestContext)
        {
            foreach (var subBusinessObjectHierarchyElement in SubBusinessObjectList)
            {
                subBusinessObjectHierarchyElement.CreateFilter(requestContext);
            }
        }

        /// <summary>
        /// Must run after this element's own CreatePersAggHandle, since each child opens under the
        /// current PersAggHandle; if a handle was left null, that null is passed as the parent.
        /// </summary>
        public void CreateSubPersAggHandle(RequestContext requestContext)
        {
            foreach (var subBusinessObjectHierarchyElement in SubBusinessObjectList)
            {
                subBusinessObjectHierarchyElement.CreatePersAggHandle(PersAggHandle, requestContext, false);
            }
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Lazy caches for the attriplex properties; a null value means it has not been resolved
        /// yet.
        /// </summary>
        private string fieldIdAttriplex;
        private string referenceDateAttriplex;
        /// <summary>
        /// Set only by the constructors; null makes HistPersAggSortIndex fall back to the type's
        /// history attribute.
        /// </summary>
        private readonly int? histPersAggSortIndex;

        #endregion
    }
}
