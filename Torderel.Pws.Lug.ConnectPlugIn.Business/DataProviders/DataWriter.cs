/*
 * Writes one incoming connector object into the stored payroll aggregates in three phases that the
 * base class runs in order. PreExecute settles the request mode, enforces the Id and completeness
 * rules, and creates the RequestContext with its context graph. DoExecute builds the business
 * object hierarchy and maps the requested properties to field ids in a ValueDictionary. It then
 * creates one writable attribute wrapper per stored attribute, sets the wrappers, and validates
 * and saves all aggregates in one transaction. PostExecute cleans the repository and stores the
 * results. All phases share state only through RequestContext, and extension callbacks are raised
 * after each build step.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Parameters;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations;
    using Torderel.Framework.ServiceBus;
    using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution;
    using Torderel.Pws.Basis.IamHelper;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
    using Torderel.Pws.Lug.Wrap.CIEL;
    using Torderel.Pws.Lug.Wrap.MOFL;
    using Torderel.Pws.Lug.Wrap.OM;

    /// <summary>
    /// Provides all writing functionality for LuG objects
    /// </summary>
    internal class DataWriter : DataProviderBase
    {
        /// <summary>
        /// When true, an Update request is turned into CreateOrUpdate in PreExecute, so a missing
        /// object is created instead of being treated as an error.
        /// </summary>
        private readonly bool createObjectIfNotExists;
        /// <summary>
        /// Construktor.
        /// </summary>
        /// <param name="businessSubject">Torderel.Connect.Contracts.ServiceBus.Crosscut.TorderelConnectBusinessSubject</param>
        /// <param name="permissionService">IamHelper.IPermissionService</param>
        /// <param name="createObjectIfNotExists">If the LuG object does not exist: Should be created, if true is set.</param>
        public DataWriter(TorderelConnectBusinessSubject businessSubject, IPermissionService permissionService, bool createObjectIfNotExists)
            : base(businessSubject, permissionService)
        {
            this.createObjectIfNotExists = createObjectIfNotExists;
        }

        /// <inheritdoc />
        protected override void PreExecute()
        {
            // The operation and the parameter are each read as the single content of their type in
            // the repository.
            TorderelConnectOperation operation = this.BusinessSubject.Repository.GetSingularContent<TorderelConnectOperation>();
            Parameter parameter = this.BusinessSubject.Repository.GetSingularContent<Parameter>();
            var referenceDate = this.GetDateFromCustomParameter();
            var requestMode = GetRequestMode(parameter.RequestMode);

            // For example, an Update request with the flag set becomes CreateOrUpdate, and every
            // later check, including the Id rule below, sees the changed mode.
            if (requestMode == RequestModes.Update && this.createObjectIfNotExists)
            {
                requestMode = RequestModes.CreateOrUpdate;
            }

            // This check reads the raw parameter mode, not the changed one, so it still applies to
            // Update requests when createObjectIfNotExists is set.
            this.CheckMandatoryAttributesForUpdateOperation(parameter, operation.Context);

            // An existing RequestContext is kept as it is, so the mode and reference date computed
            // above are used only when no context exists yet.
            if (this.RequestContext == null)
            {
                this.RequestContext = new RequestContext(
                    StimMetadata,
                    this.ApiVersion,
                    requestMode,
                    referenceDate,
                    this.CentralClientsList,
                    this.HandleMessage);
            }

            // Subclass hook that runs after the context exists but before the Id rule is checked
            // and the context graph is filled.
            this.RequestContextInitialized();

            // Only Create may omit the Id, and Create must not carry one; Update and
            // CreateOrUpdate both require an Id.
            if (string.IsNullOrEmpty(operation.Context?.Id))
            {
                if (requestMode != RequestModes.Create)
                {
                    throw new ConceptualException(GeneralConstants.Messages.MandatoryFieldIsMissing("Id"));
                }
            }
            else if (requestMode == RequestModes.Create)
            {
                throw new ConceptualException(GeneralConstants.Messages.IdMustNotBeSet);
            }

            this.RequestContext.ContextGraph.FillContextGraph(operation.Context);

            // ToList takes a copy of the graph, so the loop runs over the elements present before
            // any extension callback runs.
            foreach (var element in this.RequestContext.ContextGraph.ToList())
            {
                this.RequestContext.ExtensionsFacade.OnCompleteContextGraph(element.DataType, this.BusinessSubject.Repository);
            }
        }

        /// <inheritdoc />
        protected override void DoExecute()
        {
            // The order is fixed: initialize, pre hook, build the primary hierarchy, create the
            // sub-object lists, post hook. The virtual hooks rely on running at these points.
            this.RequestContext.BusinessObjectHierarchy.InitPrimaryBusinessObjectHierarchy();

            this.BeforeBuildUpPrimaryBusinessHierarchy();
            this.RequestContext.BusinessObjectHierarchy.BuildUpPrimaryBusinessObjectHierarchy();
            this.RequestContext.BusinessObjectHierarchy.CreateSubBusinessHierarchyObjectLists();
            this.AfterBuildUpPrimaryBusinessHierarchy();

            foreach (var element in this.RequestContext.BusinessObjectHierarchy)
            {
                this.RequestContext.ExtensionsFacade.OnCompleteBusinessHierarchy(element.DataType);
            }

            // The dictionary is built after the hierarchy because it needs the rest resource
            // element's data type and class id.
            this.RequestContext.ValueDictionary = this.GetValueDictionaryForRestResourceElement();

            foreach (var element in this.RequestContext.ContextGraph)
            {
                this.RequestContext.ExtensionsFacade.OnCompleteValueDictionary(element.DataType);
            }

            // Every missing mandatory field has already been reported through HandleMessage by the
            // check, so this single exception follows the full list of messages.
            if (this.RequestContext.RequestMode == RequestModes.Create && !this.CheckMandatoryAttributesForCreateOperation(this.RequestContext.ValueDictionary))
            {
                throw new ConceptualException(GeneralConstants.Messages.OneOrMoreMandatoryFieldsAreMissing);
            }

            // Attributes are collected per field id, then set. Types to remove are gathered before
            // saving, and results are collected only after a successful save.
            GetAttributesPersAgg(this.RequestContext);
            SetAttributesPersAgg(this.RequestContext);
            this.RequestContext.GatherTypesToRemoveFromRepository();
            SavePersAgg(this.RequestContext);
            this.CollectAndStoreResults();
        }

        /// <inheritdoc />
        protected override void PostExecute()
        {
            // Uses the type list and result list that DoExecute filled, so this step depends on
            // DoExecute having completed.
            this.CleanRepository(this.RequestContext.TypesToRemoveFromRepository);
            this.StoreResultsInRepository(this.RequestContext.ResultList);
        }

        /// <summary>
        /// Is executed after the RequestContext is initialized.
        /// </summary>
        protected virtual void RequestContextInitialized()
        {
        }

        /// <summary>
        /// Is executed before BuildUpPrimaryBusinessObjectHierarchy().
        /// </summary>
        protected virtual void BeforeBuildUpPrimaryBusinessHierarchy()
        {
        }

        /// <summary>
        /// Is executed after BuildUpPrimaryBusinessObjectHierarchy().
        /// </summary>
        protected virtual void AfterBuildUpPrimaryBusinessHierarchy()
        {
        }

        /// <summary>
        /// Every primary element is validated at business intensity before the transaction opens,
        /// so a validation failure throws before anything is saved. Validation accepts OK and
        /// OK_NOTE, but a save must return OK. The primary elements and then the sub-aggregates are
        /// saved inside one OMTransaction.
        /// </summary>
        private static void SavePersAgg(RequestContext requestContext)
        {
            foreach (var element in requestContext.BusinessObjectHierarchy)
            {
                var validationResult = requestContext.CielMainService.Validate(OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.eBUSINESS), element.PersAggHandle);

                if (validationResult != CIELDefines.WRAP_CIEL_OK &&
                    validationResult != CIELDefines.WRAP_CIEL_OK_NOTE)
                {
                    throw new TechnicalException(GeneralConstants.Messages.NotValid(element.DataType.Name));
                }
            }

            // EndTransaction is reached only if no save throws; otherwise the using block only
            // disposes the transaction.
            using (var transaction = OMTransaction.CreateInstance())
            {
                transaction.BeginTransaction();

                foreach (var element in requestContext.BusinessObjectHierarchy)
                {
                    if (requestContext.CielMainService.Save(element.PersAggHandle) != CIELDefines.WRAP_CIEL_OK)
                    {
                        throw new TechnicalException(GeneralConstants.Messages.SaveUnsuccessful);
                    }
                }

                SaveSubPersAggs(requestContext);
                transaction.EndTransaction();
            }
        }

        /// <summary>
        /// Extensions are told about the rest resource type before the response object is built,
        /// and afterwards they receive that object. Here it is handed only to the extension
        /// callback.
        /// </summary>
        private void CollectAndStoreResults()
        {
            var restResourceElement = this.RequestContext.BusinessObjectHierarchy.GetRestResourceElement();

            this.RequestContext.ExtensionsFacade.BeforeStoreBusinessObject(restResourceElement.DataType);

            ServiceBusObject responseData = CreateDataTransferObject(this.RequestContext);

            this.RequestContext.ExtensionsFacade.OnDataTransferObjectCreated(restResourceElement.DataType, responseData);
        }

        /// <summary>
        /// Validates and saves the sub-aggregates of the rest resource element one at a time. It
        /// runs inside the transaction that SavePersAgg has already opened.
        /// </summary>
        private static void SaveSubPersAggs(RequestContext requestContext)
        {
            var mainElement = requestContext.BusinessObjectHierarchy.GetRestResourceElement();

            foreach (var element in mainElement.SubBusinessObjectList)
            {
                if (element.PersAggHandleIsEmpty)
                {
                    return;
                }

                var validationResult = requestContext.CielMainService.Validate(
                        OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.eBUSINESS),
                        element.PersAggHandle);

                if (validationResult != CIELDefines.WRAP_CIEL_OK &&
                    validationResult != CIELDefines.WRAP_CIEL_OK_NOTE)
                {
                    throw new TechnicalException(GeneralConstants.Messages.NotValid(mainElement.DataType.Name));
                }

                if (requestContext.CielMainService.Save(element.PersAggHandle) != CIELDefines.WRAP_CIEL_OK)
                {
                    throw new TechnicalException(GeneralConstants.Messages.SaveUnsuccessful);
                }
            }
        }

        /// <summary>
        /// Checks if the mandatory parameter is used correctly.
        /// </summary>
        /// <param name="parameter">The filled parameter of the connector-request.</param>
        /// <param name="repositoryContextGraph">The ContextGraphfrom the repository.</param>
        private void CheckMandatoryAttributesForUpdateOperation(Parameter parameter, ServiceBusObject repositoryContextGraph)
        {
            // Runs only for a plain Update with a context object. The request must name at least
            // as many properties as the context object's type has writeable properties. For
            // example, 3 requested properties against 5 writeable ones throws. Only the counts are
            // compared, not the names.
            if (parameter.RequestMode != RequestMode.Put)
            {
                return;
            }

            if (repositoryContextGraph == null)
            {
                return;
            }

            var countProps = this.PropertiesToWriteContainer.PropertiesToWrite.Count();

            var countOfWritableFields = repositoryContextGraph.GetType().GetProperties().Where(LugEnvironment.LugFieldInfoProvider.IsWriteable).ToList().Count;

            if (countProps < countOfWritableFields)
            {
                throw new ConceptualException(GeneralConstants.Messages.ObjectToWriteNotComplete);
            }
        }

        private bool CheckMandatoryAttributesForCreateOperation(ValueDictionary valueDictionary)
        {
            // Checks the data type's own attribute and then every property. It keeps going after a
            // miss so that each missing field is reported before false is returned.
            var result = true;
            var dataType = this.RequestContext.BusinessObjectHierarchy.GetRestResourceElement().DataType;
            var fieldInfoAttribute = LugEnvironment.LugFieldInfoProvider.GetLugFieldInfoAttribute(dataType);

            if (fieldInfoAttribute != null && fieldInfoAttribute.IsMandatoryToCreate
                && !valueDictionary.ContainsKey(fieldInfoAttribute.GetFieldIdForRequestMode(this.RequestContext.RequestMode)))
            {
                // A miss on the type-level attribute is always reported under the name "Id".
                this.HandleMessage(GeneralConstants.Messages.MandatoryFieldIsMissing("Id"));
                result = false;
            }

            foreach (var property in dataType.GetProperties())
            {
                fieldInfoAttribute = LugEnvironment.LugFieldInfoProvider.GetLugFieldInfoAttribute(property);

                if (fieldInfoAttribute != null && fieldInfoAttribute.IsMandatoryToCreate
                    && !valueDictionary.ContainsKey(fieldInfoAttribute.GetFieldIdForRequestMode(this.RequestContext.RequestMode)))
                {
                    this.HandleMessage(GeneralConstants.Messages.MandatoryFieldIsMissing(property.Name));
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the writable attribute wrappers for every field id in the dictionary. The same
        /// wrapper may serve several field ids.
        /// </summary>
        private static void GetAttributesPersAgg(RequestContext requestContext)
        {
            foreach (var element in requestContext.ValueDictionary)
            {
                GetAttributesForField(requestContext, element.Key);
            }
        }

        /// <summary>
        /// Chooses which stored attribute to write. This is the owner's owner if that is a group
        /// attribute, otherwise the owner if there is one, otherwise the field's own attribute. The
        /// chosen attribute's AttriplexRoot, or the owner's root when that is empty, names the
        /// hierarchy element that holds the wrapper.
        /// </summary>
        private static void GetAttributesForField(RequestContext requestContext, int fieldId)
        {
            var stimMetaAttribute = GetStimMetaAttribute(requestContext, fieldId);
            var stimMetaOwner = stimMetaAttribute.GetOwnerAttribute();
            var stimMetaOwnerOwner = stimMetaOwner != null ? stimMetaOwner.GetOwnerAttribute() : null;

            var stimMetaOwnerOrOwnerOwner = stimMetaAttribute;

            // For example, a field whose owner belongs to a group attribute is written through
            // that group as a whole.
            if (stimMetaOwnerOwner?.AttributeType == StimMetaAttribute.EAttributeType.eGroupAttribute)
            {
                stimMetaOwnerOrOwnerOwner = stimMetaOwnerOwner;
            }
            else if (stimMetaOwner != null)
            {
                stimMetaOwnerOrOwnerOwner = stimMetaOwner;
            }

            var attriplexRoot = stimMetaOwnerOrOwnerOwner.AttriplexRoot;

            if (string.IsNullOrEmpty(attriplexRoot))
            {
                attriplexRoot = stimMetaAttribute.GetOwnerAttribute().AttriplexRoot;
            }

            var hierarchyElement = requestContext.BusinessObjectHierarchy.GetHierarchyElementByName(attriplexRoot);

            // The first field id that maps to an attribute creates its wrapper, and later field
            // ids for the same attribute stop here.
            if (hierarchyElement.WritableAttributesDictionary.ContainsKey(stimMetaOwnerOrOwnerOwner.AttributeName))
            {
                return;
            }

            // Standard and connection attributes get their matching wrappers. A group attribute
            // becomes a HistoryArrayAttribute bound to the request's reference date. Any other
            // type throws NotImplementedException.
            switch (stimMetaOwnerOrOwnerOwner.AttributeType)
            {
                case StimMetaAttribute.EAttributeType.eStandardAttribute:
                    hierarchyElement.WritableAttributesDictionary[stimMetaOwnerOrOwnerOwner.AttributeName] =
                        new StandardAttribute(stimMetaOwnerOrOwnerOwner);
                    break;

                case StimMetaAttribute.EAttributeType.eConnectionAttribute:
                    hierarchyElement.WritableAttributesDictionary[stimMetaOwnerOrOwnerOwner.AttributeName] =
                        new ConnectionAttribute(StimMetaConnectionAttribute.CreateInstance(stimMetaOwnerOrOwnerOwner.GetWrappedNativeInstance()));
                    break;

                case StimMetaAttribute.EAttributeType.eGroupAttribute:
                    hierarchyElement.WritableAttributesDictionary[stimMetaOwnerOrOwnerOwner.AttributeName] =
                        new HistoryArrayAttribute(stimMetaOwnerOrOwnerOwner, requestContext.ReferenceDate);
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Searches the hierarchy from its last element backwards and returns the first attribute
        /// defined for the field id, so later elements win when several define it.
        /// </summary>
        private static StimMetaAttribute GetStimMetaAttribute(RequestContext requestContext, int fieldId)
        {
            StimMetaAttribute stimMetaAttribute;
            var counter = requestContext.BusinessObjectHierarchy.Count() - 1;

            do
            {
                stimMetaAttribute = requestContext.BusinessObjectHierarchy.GetElementAt(counter).MetaPersAgg.OwnerGroup.FindAttributeByFieldId(fieldId);

                counter--;
            }
            while (stimMetaAttribute == null);

            return stimMetaAttribute;
        }

        /// <summary>
        /// A primary wrapper is set only when the dictionary holds all its mandatory values;
        /// otherwise the whole request fails. The sub-aggregates are set after all primary
        /// elements.
        /// </summary>
        private static void SetAttributesPersAgg(RequestContext requestContext)
        {
            foreach (var element in requestContext.BusinessObjectHierarchy)
            {
                foreach (var attribute in element.WritableAttributesDictionary)
                {
                    var writableAttribute = attribute.Value;

                    if (writableAttribute.HasAllMandatoryValues(requestContext.ValueDictionary))
                    {
                        writableAttribute.Set(requestContext);
                    }
                    else
                    {
                        var fieldId = writableAttribute.FieldId;
                        // A negative FieldId leads to a message that names all of the wrapper's
                        // FieldIds instead of a single field.
                        if (fieldId < 0)
                        {
                            throw new ConceptualException(GeneralConstants.Messages.OneOfFieldsCouldNotBeSet(writableAttribute.FieldIds.Select(requestContext.ValueDictionary.GetFieldName)));
                        }

                        throw new ConceptualException(GeneralConstants.Messages.FieldCouldNotBeSet(requestContext.ValueDictionary.GetFieldName(fieldId)));
                    }
                }
            }

            SetAttributesSubPersAggs(requestContext);
        }

        /// <summary>
        /// Unlike primary elements, a sub-aggregate wrapper that lacks mandatory values is skipped
        /// without any error.
        /// </summary>
        private static void SetAttributesSubPersAggs(RequestContext requestContext)
        {
            var mainElement = requestContext.BusinessObjectHierarchy.GetRestResourceElement();

            foreach (var element in mainElement.SubBusinessObjectList)
            {
                if (element.PersAggHandleIsEmpty)
                {
                    return;
                }

                foreach (var attribute in element.WritableAttributesDictionary)
                {
                    var writableAttribute = attribute.Value;

                    if (writableAttribute.HasAllMandatoryValues(requestContext.ValueDictionary))
                    {
                        writableAttribute.Set(requestContext);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the requested property values by reflection from the repository object of the rest
        /// resource type. Each value is keyed by the field id for the current request mode, so a
        /// property can map to different field ids in Create and Update. A null property list
        /// yields an empty dictionary.
        /// </summary>
        private ValueDictionary GetValueDictionaryForRestResourceElement()
        {
            var dataType = this.RequestContext.BusinessObjectHierarchy.GetRestResourceElement().DataType;

            BusinessObject newDataTransferObject = this.BusinessSubject.Repository.GetSingularContent(dataType);
            var result = new ValueDictionary();

            if (this.PropertiesToWriteContainer.PropertiesToWrite == null)
            {
                return result;
            }

            foreach (var property in this.PropertiesToWriteContainer.PropertiesToWrite)
            {
                // Id is never written as a field value; whether it is present is governed by the
                // Id rule in PreExecute.
                if    (property == "Id")
                {
                    continue;
                }

                var propertyInfo = dataType.GetProperty(property);
                // An unknown property name fails the whole request rather than being ignored.
                if (propertyInfo == null)
                {
                    throw new ConceptualException(GeneralConstants.Messages.FieldDoesNotExist(property));
                }

                var value = propertyInfo.GetValue(newDataTransferObject);
                var fieldInfoAttribute = LugEnvironment.LugFieldInfoProvider.GetLugFieldInfoAttribute(propertyInfo);

                // A property without a field info attribute is rejected with the same read-only
                // message as one marked ReadOnly.
                if (fieldInfoAttribute != null && !fieldInfoAttribute.ReadOnly)
                {
                    var classId = this.RequestContext.BusinessObjectHierarchy.GetRestResourceElement().MetaPersAgg.ClassId;
                    // When the extension reports the value as an enum-like client setting for this
                    // class and field, the fixed marker string below is stored in place of the
                    // value.
                    if (!this.RequestContext.ExtensionsFacade.IsEnumLikeClientSetting(
                        classId,
                        fieldInfoAttribute.GetFieldIdForRequestMode(this.RequestContext.RequestMode),
                        value))
                    {
                        result.Add(fieldInfoAttribute.GetFieldIdForRequestMode(this.RequestContext.RequestMode), value, property);
                    }
                    else
                    {
                        result.Add(fieldInfoAttribute.GetFieldIdForRequestMode(this.RequestContext.RequestMode), "wie_mandanteneinstellung", property);
                    }
                }
                else
                {
                    throw new ConceptualException(GeneralConstants.Messages.FieldIsReadOnly(property));
                }
            }

            return result;
        }
    }
}
