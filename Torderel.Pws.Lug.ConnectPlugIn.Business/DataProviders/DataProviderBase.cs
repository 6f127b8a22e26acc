/*
 * Runs one request for a concrete data provider and gives it shared helpers for reading,
 * converting and reporting. Execute first settles which data paths to use and the API version from
 * the repository. It then checks the application permission and sets up the thread environment.
 * Next it calls PreExecute, then DoExecute on the active path or on each opened path, then
 * PostExecute; every exception on the way is turned into a process message by one of the
 * HandleError overloads, and each message passes through the extension hook in OnCreateMessage.
 * The static helpers read attributes described by STIM metadata through the CIEL service of the
 * request context, turn wrapped values into plain objects and fill service bus objects from them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Message;
using Torderel.Connect.Contracts.Parameters;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.Diagnostics.RealTimeTracing;
using Torderel.Framework.ServiceBus;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution;
using Torderel.Pws.Basis.IamHelper;
using Torderel.Pws.Lug.Cnet;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.MOFL;
using Torderel.Pws.Lug.Wrap.OM;
using Torderel.Pws.Lug.Wrap.TL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders
{
    /// <summary>
    /// Subclasses supply the three execution hooks and callers start a request through Execute.
    /// ApiVersion and the current data path are overwritten on every Execute call.
    /// </summary>
    internal abstract class DataProviderBase
    {
        /// <summary>
        /// RequestContext for extension points.
        /// </summary>
        protected RequestContext RequestContext;

        /// <summary>
        /// Container to collect the properties to write.
        /// </summary>
        private PropertiesToWriteContainer propertiesToWriteContainer;

        /// <summary>
        /// Filled on the first read of CentralClientsList from the clients of every data path in
        /// the repository's DataPathList. It stays an empty list when the repository holds no such
        /// list.
        /// </summary>
        private IList<CentralClient> centralClientsList;

        /// <summary>
        /// Path to the current data folder.
        /// </summary>
        private string currentDataPath;

        /// <summary>
        /// Called once per Execute, after the thread environment is set up and before any data path
        /// is opened. An exception here skips DoExecute and PostExecute and is reported by the
        /// catch blocks in Execute.
        /// </summary>
        protected abstract void PreExecute();

        /// <summary>
        /// Called once for the single data path, or once for each path that opened in multi-path
        /// mode. currentDataPath holds the path in use during each call, and each call runs inside
        /// its own protocol handler and wrapper lifetime scope.
        /// </summary>
        protected abstract void DoExecute();

        /// <summary>
        /// Called after all data paths are handled, and only if no exception escaped PreExecute or
        /// DoExecute.
        /// </summary>
        protected abstract void PostExecute();

        /// <summary>
        /// Empty new Instance of DataProviderBase.DataProviderBase
        /// </summary>
        /// <param name="businessSubject">The business subject to process</param>
        /// <param name="permissionService">Service that provides permissions</param>
        protected DataProviderBase(TorderelConnectBusinessSubject businessSubject, IPermissionService permissionService)
        {
            // Neither argument is checked here. A null PermissionService is caught later by
            // CheckAppLock, which reports the application as locked.
            this.BusinessSubject = businessSubject;
            this.PermissionService = permissionService;
        }

        /// <summary>
        /// Gets the business subject
        /// </summary>
        protected TorderelConnectBusinessSubject BusinessSubject { get; }

        /// <summary>
        /// Returns null while the business subject has no repository. Because that null is not
        /// cached, the container is created on the first read after a repository exists and is
        /// reused from then on.
        /// </summary>
        protected PropertiesToWriteContainer PropertiesToWriteContainer
        {
            get
            {
                if (this.propertiesToWriteContainer == null)
                {
                    if (this.BusinessSubject.Repository == null)
                    {
                        return null;
                    }

                    this.propertiesToWriteContainer = new PropertiesToWriteContainer(this.BusinessSubject.Repository);
                }

                return this.propertiesToWriteContainer;
            }
        }

        /// <summary>
        /// Gets the STIM metadata to use.
        /// </summary>
        protected static StimMetaGroup StimMetadata => LugEnvironment.StimMetadata;

        /// <summary>
        /// Gets API version of the request
        /// </summary>
        protected int ApiVersion { get; private set; }

        /// <summary>
        /// May be null; Execute then treats the application as locked and stops the request before
        /// any data path is opened.
        /// </summary>
        public IPermissionService PermissionService { get; }

        /// <summary>
        /// Gets a collection of central clients. The list will be filled lazy.
        /// </summary>
        protected IList<CentralClient> CentralClientsList
        {
            get
            {
                if (this.centralClientsList == null)
                {
                    // The list is assigned before it is filled, so later reads never repeat the
                    // repository scan, even when the scan found nothing.
                    this.centralClientsList = new List<CentralClient>();
                    GetCentralClientsFromRepository(this.centralClientsList);
                }

                return this.centralClientsList;
            }
        }

        /// <summary>
        /// Provides access to the wrapped Request instance.
        /// </summary>
        protected Request CurrentRequest => this.BusinessSubject.Repository.GetSingularContent<Request>();

        /// <summary>
        /// Convenience function that handles exceptions that occured during the current request:
        /// Writes the exception to the OperationResult and stops the current request.
        /// </summary>
        protected void HandleError(ProcessMessage processMessage)
        {
            // Handle error: add to processMessages and set request stopped.
            if (processMessage != null)
            {
                // Runs before this error is added, so anything it puts into ProcessMessages comes
                // ahead of the error.
                LugEnvironment.ExtractMessagesFromMessageList(this.BusinessSubject.TorderelConnectOperationResult.ProcessMessages, OnCreateMessage);

                // The severity is forced to Error before the extension hook sees the message. The
                // hook may return another message, lower the severity, or return null to drop the
                // message.
                processMessage.Severity = Severity.Error;
                processMessage = OnCreateMessage(processMessage);

                if (processMessage != null)
                {
                    this.BusinessSubject.TorderelConnectOperationResult.ProcessMessages.Add(processMessage);
                    // The request is stopped only if the message returned by the hook is still an
                    // error, so an extension that downgrades it lets the request go on.
                    if (processMessage.Severity == Severity.Error)
                    {
                        this.CurrentRequest.SetStopped(processMessage.Description);
                    }
                }
            }
        }

        /// <summary>
        /// Convenience function that handles exceptions that occured during the current request:
        /// Writes the inner exception of the LugException to the OperationResult and stops the current request.
        /// </summary>
        protected void HandleError(LugException exception)
        {
            // Handle error: add to processMessages and set request stopped.
            if (exception?.ProcessMessage == null)
            {
                // Nothing is reported when either the exception or its ProcessMessage is null.
                return;
            }

            LugEnvironment.ExtractMessagesFromMessageList(this.BusinessSubject.TorderelConnectOperationResult.ProcessMessages, OnCreateMessage);

            // This changes the exception's own ProcessMessage instance, so anyone else holding the
            // exception sees Error as well.
            exception.ProcessMessage.Severity = Severity.Error;
            var logMessage = OnCreateMessage(exception.ProcessMessage);
            if (logMessage != null)
            {
                this.BusinessSubject.TorderelConnectOperationResult.ProcessMessages.Add(logMessage);

                if (logMessage.Severity == Severity.Error)
                {
                    this.CurrentRequest.SetStopped(logMessage.Description);
                    // Reference equality tells whether the hook returned the original message.
                    // Only then is the exception attached as the cause; a substituted message only
                    // stops the request.
                    if (logMessage == exception.ProcessMessage)
                    {
                        this.CurrentRequest.SetErroneous(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Convenience function that handles native exceptions that occured during the current request:
        /// Transforms the native exception - that might contain xml strings - into an ProcessMessage and stops the current request.
        /// </summary>
        /// <param name="exception"></param>
        protected void HandleError(NativeLugException exception)
        {
            if (exception == null)
            {
                // A null exception is ignored and the operation result is left unchanged.
                return;
            }

            LugEnvironment.ExtractMessagesFromMessageList(this.BusinessSubject.TorderelConnectOperationResult.ProcessMessages, OnCreateMessage);

            // ProcessMessage is defined in .Connect. <b> is reason to enable bold text for errors.
            var processMessage = GeneralConstants.Messages.CppException(string.Format(
                    CultureInfo.InvariantCulture, "Native Exception cought at {1} in {5} {4} {3}: \nReason: {0} \nMessage: {2} \n",
                    exception.Reason,
                    exception.ErrorDate,
                    exception.ErrorText,
                    exception.Method,
                    exception.SourceClass,
                    exception.SourceFile));
            // The text built above lists the native fields out of argument order: error date, then
            // source file, class and method, then reason and error text. Like the other overloads,
            // it forces the severity to Error before the hook runs.
            processMessage.Severity = Severity.Error;
            var logMessage = OnCreateMessage(processMessage);
            
            if (logMessage != null)
            {
                this.BusinessSubject.TorderelConnectOperationResult.ProcessMessages.Add(logMessage);
                if (logMessage.Severity == Severity.Error)
                {
                    // The stop reason is taken from the message built here. SetErroneous runs only
                    // when the hook returned that same instance.
                    this.CurrentRequest.SetStopped(processMessage.Description);
                    if (logMessage == processMessage)
                    {
                        this.CurrentRequest.SetErroneous(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Convenience function that handles warning and information messages that occured during the current request:
        /// Writes the message to the OperationResult.
        /// </summary>
        protected void HandleMessage(ProcessMessage processMessage)
        {
            // Handle message: add to processMessages but do not touch request status.
            if (processMessage != null)
            {
                // Forced to Info, so the request keeps running unless the extension hook raises
                // the severity to Error.
                processMessage.Severity = Severity.Info;
                var logMessage = OnCreateMessage(processMessage);

                if (logMessage != null)
                {
                    this.BusinessSubject.TorderelConnectOperationResult.ProcessMessages.Add(logMessage);
                    // Only an extension that returns an Error message makes this path stop the
                    // request.
                    if (logMessage.Severity == Severity.Error)
                    {
                        this.CurrentRequest.SetStopped(logMessage.Description);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the current request:
        /// - Setup LugEnvironment
        /// - Check App was not locked via TBV
        /// </summary>
        /// <returns><c>true</c> if the current request could be initialized / <c>false</c> otherwise</returns>
        private bool Initialize()
        {
            // Any exception from the permission check or the thread setup is reported as a
            // WoorInitError carrying its message. Execute then returns before the lifetime scope
            // is entered, so Deinitialize is not reached.
            try
            {
                // Check is App was not locked via TBV
                if (!CheckAppLock())
                {
                    // CheckAppLock has already reported AppLocked, so only false is returned here.
                    return false;
                }
                
                // Runs only after the permission check passes. ShutdownThread in Deinitialize is
                // its counterpart.
                LugEnvironment.InitializeThread();
            }
            catch (System.Exception e)
            {
                HandleError(GeneralConstants.Messages.WoorInitError(e.Message));
                return false;
            }

            return true;
        }

        private bool CheckAppLock()
        {
            // Check if bearbeiteten service not locked for current user.
            // The string variable with the service short code is available in the  TLProgVariantenInfo.
            if (this.PermissionService == null || !this.PermissionService.IsComponentAllowed(new Component(TLProgVariantenInfo.LiefereAnwendungskuerzel())))
            {
                // A missing permission service counts the same as a denied component. Both give
                // the AppLocked error, which also stops the request.
                HandleError(GeneralConstants.Messages.AppLocked);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Execution of the request.
        /// </summary>
        public void Execute()
        {
            // Determine what path(s) to use:
            DataPathList dataPaths;
            // True only when the repository holds a DataPathList with at least one entry.
            // Otherwise the provider falls back to the environment's active data path.
            var useXml = this.BusinessSubject.Repository.TryGetSingularContent(out dataPaths) && dataPaths.DataPaths != null && dataPaths.DataPaths.Length > 0;
            if (useXml)
            {
                // if there is xml determine what is actually there and remove the aggregate paths
                try
                {
                    // The list is replaced by the filtered one, and multi-path mode is kept only
                    // if more than one path remains. For example, three paths filtered down to one
                    // run DoExecute once on that path in single-path mode, without the
                    // skip-on-open-failure handling of the loop.
                    dataPaths = LugEnvironment.PreferredDataPaths.RemoveUnpreferredDataPaths(dataPaths);
                    useXml = dataPaths.DataPaths.Length > 1;
                    if (!useXml)
                    {
                        this.currentDataPath = dataPaths.DataPaths[0].Path;
                    }
                }
                catch (LugException e)
                {
                    // An error while filtering is reported and ends Execute before tracing, the
                    // permission check or thread setup.
                    HandleError(e);
                    return;
                }
            }
            else
            {
                // dataPaths may still be null here when the repository had no DataPathList.
                this.currentDataPath = LugEnvironment.RetrieveActiveDataPath();
            }

            // A missing list gives version 1, and a stored 0 is also raised to 1. Every other
            // stored value is kept as it is.
            this.ApiVersion = dataPaths?.ApiVersion ?? 1;
            if (ApiVersion == 0)
            {
                ApiVersion = 1;
            }

            // The trace scope is named after the concrete provider type and covers initialization,
            // every data path and cleanup.
            using (new TraceScope(Cnet.RttOpCodes.LugConnectPlugInComponent.LugConnectPlugInBusinessModule.ExecuteBusinessSubject, this.GetType().Name))
            {
                if (!Initialize())
                {
                    return;
                }

                // Deinitialize, the counterpart of the thread setup in Initialize, is handed to
                // the lifetime manager that encloses the rest of the request.
                using (new WrapperLifetimeManager(Deinitialize))
                {
                    // if any call is pending, we have to wait until it is finished:
                    LugEnvironment.WaitForPendingCalls();

                    try
                    {
                        // Runs once before any path is opened, even in multi-path mode.
                        PreExecute();

                        if (useXml)
                        {
                            foreach (var dataPath in dataPaths.DataPaths)
                            {
                                // Set before opening, so DoExecute, the DataPathNotFound message
                                // and the TaskExecutionException handler all see the path of this
                                // iteration.
                                this.currentDataPath = dataPath.Path;

                                // open and close data path
                                string errorMessage;
                                bool openOk = LugEnvironment.TryOpenDataPath(this.currentDataPath, out errorMessage);

                                // A path that cannot be opened is only reported as an Info message
                                // and skipped, and the remaining paths are still processed.
                                if (openOk)
                                {
                                    // Each path gets its own protocol handler and wrapper lifetime
                                    // scope. Both are disposed before the path is closed.
                                    using (new BaseDataProtocolHandler())
                                    {
                                        using (new WrapperLifetimeManager())
                                        {
                                            DoExecute();
                                        }
                                    }

                                    // Reached only when DoExecute returns normally. An exception
                                    // leaves the loop and goes straight to the catch blocks below.
                                    LugEnvironment.CloseDataPath();
                                }
                                else
                                {
                                    HandleMessage(GeneralConstants.Messages.DataPathNotFound(this.currentDataPath));
                                }
                            }
                        }
                        else
                        {
                            // Unlike in the loop, no open result is checked here. Whatever the
                            // call throws is handled by the catch blocks below.
                            LugEnvironment.OpenDataPath(this.currentDataPath);

                            using (new BaseDataProtocolHandler())
                            {
                                using (new WrapperLifetimeManager())
                                {
                                    DoExecute();
                                }
                            }

                            LugEnvironment.CloseDataPath();
                        }

                        PostExecute();
                    }
                    catch (LugException e)
                    {
                        // The specific exception types are caught before the general
                        // System.Exception, and each maps to its own message. Every one of them
                        // stops the request unless the extension hook lowers the severity.
                        HandleError(e);
                    }
                    catch (NativeLugException e)
                    {
                        HandleError(e);
                    }
                    catch (NotImplementedException e)
                    {
                        HandleError(GeneralConstants.Messages.NotImplemented(e.Message));
                    }
                    catch (TaskExecutionException e)
                    {
                        // Reported with currentDataPath; in multi-path mode this is the path that
                        // was being processed when the exception was thrown.
                        HandleError(GeneralConstants.Messages.DataPathError(this.currentDataPath, e.Message));
                    }
                    catch (System.Exception e)
                    {
                        HandleError(GeneralConstants.Messages.UnknownExceptionCause(e.Message));
                    }
                    finally
                    {
                        // Runs on success and on failure alike. Messages left in LugEnvironment
                        // therefore reach the operation result, and the call is marked finished
                        // even after an error.
                        LugEnvironment.ExtractMessagesFromMessageList(this.BusinessSubject.TorderelConnectOperationResult.ProcessMessages, OnCreateMessage);
                        LugEnvironment.FinishCurrentCall();
                    }
                }
            }
        }

        private void Deinitialize()
        {
            try
            {
                // A failure while shutting down the thread is reported as a WoorDeinitError
                // instead of escaping.
                LugEnvironment.ShutdownThread();
            }
            catch (System.Exception e)
            {
                HandleError(GeneralConstants.Messages.WoorDeinitError(e.Message));
            }
        }

        private ProcessMessage OnCreateMessage(ProcessMessage message)
        {
            // Lets the extension facade replace, change or drop each outgoing message by returning
            // null. Without a RequestContext the message passes through unchanged, while a
            // RequestContext without an ExtensionsFacade yields null and the message is dropped.
            if (this.RequestContext != null)
            {
                return this.RequestContext.ExtensionsFacade?.OnCreateMessage(message);
            }

            return message;
        }

        /// <summary>
        /// Create a new instance of the data-transfer-object for the service bus and fill it with values from the WOOR data.
        /// Uses additional information from the business object hierarchy of the request context.
        /// </summary>
        /// <param name="requestContext">The repository for this request.</param>
        /// <returns>A ServiceBusObject or null</returns>
        internal static ServiceBusObject CreateDataTransferObject(RequestContext requestContext)
        {
            // The DTO type comes from the REST resource element of the hierarchy. If there is no
            // type, no object is built and null is returned.
            var dataType = requestContext.BusinessObjectHierarchy.GetRestResourceElement().DataType;

            if (dataType == null)
            {
                return null;
            }

            // Activator needs a public parameterless constructor here. A type that is not a
            // ServiceBusObject gives null from the as-cast and is reported as
            // InvalidTypeFromTorderelConnect.
            var serviceBusObject = Activator.CreateInstance(dataType) as ServiceBusObject;

            if (serviceBusObject == null)
            {
                throw new Contracts.Exceptions.TechnicalException(GeneralConstants.Messages.InvalidTypeFromTorderelConnect);
            }

            // A field-info attribute on the type itself names the field that supplies the Id for
            // the current request mode. Without it, Id keeps whatever the constructor set.
            var fieldInfoAttribute = LugEnvironment.LugFieldInfoProvider.GetLugFieldInfoAttribute(dataType);
            if (fieldInfoAttribute != null)
            {
                var fieldId = fieldInfoAttribute.GetFieldIdForRequestMode(requestContext.RequestMode);
                var apiValue = GetApiValueByFieldId(requestContext, fieldId);
                string idValue;
                // A Date value becomes a yyyy-MM-dd string, other values use their ToString, and a
                // null value leaves Id null.
                if (apiValue is Date date)
                {
                    idValue = ConvertDateToApiString(date);
                }
                else
                {
                    idValue = apiValue?.ToString();
                }
                serviceBusObject.Id = idValue;
            }

            // GetProperties returns all public properties, instance and static. Those without a
            // field-info attribute are passed over in SetValueForProperty and keep their default.
            var dataTypeProperties = dataType.GetProperties();
            foreach (var prop in dataTypeProperties)
            {
                SetValueForProperty(prop, requestContext, serviceBusObject);
            }

            return serviceBusObject;
        }

        private static void SetValueForProperty(
            PropertyInfo prop,
            RequestContext requestContext,
            ServiceBusObject serviceBusObject)
        {
            // Only properties that carry a field-info attribute are filled. The field id depends
            // on the request mode, so one property may read different fields when reading and when
            // updating.
            var fieldInfoAttribute = LugEnvironment.LugFieldInfoProvider.GetLugFieldInfoAttribute(prop);
            if (fieldInfoAttribute != null)
            {
                var fieldId = fieldInfoAttribute.GetFieldIdForRequestMode(requestContext.RequestMode);
                var apiValue = GetApiValueByFieldId(requestContext, fieldId);
                // The extension facade gets the DTO type, the field id and the value, and may
                // replace the value before it is assigned.
                apiValue = requestContext.ExtensionsFacade.OnSetProperty(serviceBusObject.GetType(), fieldId, apiValue);
                try
                {
                    // SetValue throws ArgumentException when the value's type does not fit the
                    // property. For example, a long read from a DTLong cannot be assigned to an
                    // int property, since reflection does not narrow. That case is rethrown as a
                    // TypeMismatch TechnicalException naming the property and the value.
                    prop.SetValue(serviceBusObject, apiValue);
                }
                catch (ArgumentException)
                {
                    // as the inner exception of the thrown ArgumentException is not enough information we throw our own exception here:
                    throw new TechnicalException(GeneralConstants.Messages.TypeMismatch(prop, apiValue));
                }
            }
        }

        /// <summary>
        /// Read an attribute from wrapped WOPRprovider and convert to primitive-type
        /// </summary>
        /// <param name="requestContext">Request context needed to abstract the hierarchy of business objects.</param>
        /// <param name="fieldId">ID of the attribute.</param>
        /// <returns>Value of attribute with primitive type.</returns>
        private static object GetApiValueByFieldId(RequestContext requestContext, int fieldId)
        {
            object apiValue;
            // The STIM metadata decides how the field is read: as a direct child of a history
            // group, as a child of a connection inside a history group (the owner's owner is the
            // group), or as any other attribute.
            var stimAttribute = StimMetadata.FindAttributeByFieldId(fieldId);
            var ownerAttribute = stimAttribute.GetOwnerAttribute();
            var ownerOwnerAttribute = ownerAttribute?.GetOwnerAttribute();

            if (ownerAttribute != null && ownerAttribute.AttributeType == StimMetaAttribute.EAttributeType.HIST_GRP_TYP)
            {
                apiValue = ApiValueForHistAttribute(requestContext, fieldId, ownerAttribute, stimAttribute);
            }
            else if (ownerOwnerAttribute != null && ownerOwnerAttribute.AttributeType == StimMetaAttribute.EAttributeType.HIST_GRP_TYP)
            {
                apiValue = ApiValueForConnectionInHistAttribute(requestContext, fieldId, ownerOwnerAttribute, ownerAttribute, stimAttribute);
            }
            else
            {
                apiValue = ApiValueForNonHistAttribute(requestContext, fieldId, stimAttribute, ownerAttribute);
            }

            // For enum attributes the raw value must be a string or null, otherwise the cast
            // throws. It is first mapped through the client setting of the resource class and then
            // converted to its API form. A null result from the client setting stays null.
            if (IsEnum(stimAttribute))
            {
                var classId = requestContext.BusinessObjectHierarchy.GetRestResourceElement().MetaPersAgg.ClassId;
                apiValue = requestContext.ExtensionsFacade.GetEnumLikeClientSetting(classId, stimAttribute.FieldId, (string)apiValue);
                apiValue = apiValue == null ? null : EnumConversion.ConvToApi(apiValue.ToString(), stimAttribute.AttributeClassId);
            }

            return apiValue;
        }

        /// <summary>
        /// Get primitive-type from hist attribute.
        /// </summary>
        private static object ApiValueForConnectionInHistAttribute(
            RequestContext requestContext,
            int fieldId,
            StimMetaAttribute ownerOwnerAttribute,
            StimMetaAttribute ownerAttribute,
            StimMetaAttribute stimAttribute)
        {
            OMDataType wrappedApiDataType;

            string ownerOwnerAttributeName = ownerOwnerAttribute.Attriplex;
            var ownerOwnerAttributeInfo = CDLCIEL_AttributeInfo.CreateInstance(ownerOwnerAttributeName);

            string ownerAttributeName = ownerAttribute.Attriplex;
            // The inner attribute is addressed as its Attriplex name followed by " von " and the
            // owner's Attriplex name. This is the same path form the non-history read builds.
            var ownerAttributeInfo = CDLCIEL_AttributeInfo.CreateInstance(string.Format(CultureInfo.InvariantCulture,"{0} von {1}",stimAttribute.Attriplex, ownerAttributeName));

            // Only the month and year of the reference date select the accounting period; the day
            // is ignored.
            var accountingDate = Abrechnungsdatum.CreateInstance((ushort)requestContext.ReferenceDate.Month, (ushort)requestContext.ReferenceDate.Year);

            var attributeRoot = stimAttribute.AttriplexRoot;
            // When the attribute has no root of its own, the owner's root decides which hierarchy
            // element supplies the handle.
            if (string.IsNullOrEmpty(attributeRoot))
            {
                attributeRoot = stimAttribute.GetOwnerAttribute().AttriplexRoot;
            }
            var objectHierarchyElement = requestContext.BusinessObjectHierarchy.GetHierarchyElementByName(attributeRoot);

            // An empty handle means the object is absent from this request's hierarchy, so the
            // field reads as null instead of failing.
            if (objectHierarchyElement.PersAggHandleIsEmpty)
            {
                return null;
            }

            var handle = objectHierarchyElement.PersAggHandle;
            // Any result other than WRAP_CIEL_OK is reported as InvalidFieldId for the resource
            // class and field id.
            if (requestContext.CielMainService.GetHistAttribute(handle, ownerOwnerAttributeInfo, accountingDate, ownerAttributeInfo, out wrappedApiDataType) != CIELDefines.WRAP_CIEL_OK)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidFieldId(
                    requestContext.BusinessObjectHierarchy.GetRestResourceElement().MetaPersAgg.ClassId,
                    fieldId));
            }

            return ConvertToPrimitiveType(wrappedApiDataType);
        }

        /// <summary>
        /// Get DataType from non-history attribute.
        /// </summary>
        private static object ApiValueForNonHistAttribute(
            RequestContext requestContext,
            int fieldId,
            StimMetaAttribute stimAttribute,
            StimMetaAttribute ownerAttribute)
        {
            OMDataType wrappedApiDataType;
            
            string attributePath = stimAttribute.Attriplex;
            if (ownerAttribute != null)
            {
                // For example, an attribute named X under owner Y is read by the path "X von Y";
                // without an owner the name alone is used.
                attributePath = attributePath + " von " + ownerAttribute.Attriplex;
            }

            string attributeRoot = stimAttribute.AttriplexRoot;
            // This is the same root fallback as for connections inside history groups.
            if (string.IsNullOrEmpty(attributeRoot))
            {
                attributeRoot = stimAttribute.GetOwnerAttribute().AttriplexRoot;
            }
            var objectHierarchyElement = requestContext.BusinessObjectHierarchy.GetHierarchyElementByName(attributeRoot);

            if (objectHierarchyElement.PersAggHandleIsEmpty)
            {
                return null;
            }

            var handle = objectHierarchyElement.PersAggHandle;
            // The path string is passed directly, and unlike the history reads no accounting
            // period is given.
            if (requestContext.CielMainService.GetAttribute(handle, attributePath, out wrappedApiDataType) != CIELDefines.WRAP_CIEL_OK)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidFieldId(
                    requestContext.BusinessObjectHierarchy.GetRestResourceElement().MetaPersAgg.ClassId,
                    fieldId));
            }

            return ConvertToPrimitiveType(wrappedApiDataType);
        }

        /// <summary>
        /// Get primitive-type from hist attribute.
        /// </summary>
        private static object ApiValueForHistAttribute(
            RequestContext requestContext,
            int fieldId, 
            StimMetaAttribute ownerAttribute, 
            StimMetaAttribute stimAttribute)
        {
            OMDataType wrappedApiDataType;

            string ownerAttributeName = ownerAttribute.Attriplex;
            // The history group and the attribute are given as separate attribute infos, together
            // with the month and year of the request's reference date.
            var histAttributeInfo = CDLCIEL_AttributeInfo.CreateInstance(ownerAttributeName);

            string attributeName = stimAttribute.Attriplex;
            var attributeInfo = CDLCIEL_AttributeInfo.CreateInstance(attributeName);

            var accountingDate = Abrechnungsdatum.CreateInstance((ushort)requestContext.ReferenceDate.Month, (ushort)requestContext.ReferenceDate.Year);

            // The attribute's own root is used here, with no fallback to the owner's root.
            var objectHierarchyElement =
                requestContext.BusinessObjectHierarchy.GetHierarchyElementByName(stimAttribute.AttriplexRoot);

            if (objectHierarchyElement.PersAggHandleIsEmpty)
            {
                return null;
            }

            if (requestContext.CielMainService.GetHistAttribute(objectHierarchyElement.PersAggHandle, histAttributeInfo, accountingDate, attributeInfo, out wrappedApiDataType) != CIELDefines.WRAP_CIEL_OK)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidFieldId(
                    requestContext.BusinessObjectHierarchy.GetRestResourceElement().MetaPersAgg.ClassId,
                    fieldId));
            }

            return ConvertToPrimitiveType(wrappedApiDataType);
        }

        /// <summary>
        /// Convert WOOR data type to primitive type.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        private static object ConvertToPrimitiveType(OMDataType dataType)
        {
            // A null or undefined wrapped value becomes null, so unset fields map to null
            // properties.
            if (dataType == null || !dataType.IsDefined())
            {
                return null;
            }

            // The checks run in order and the first matching type wins. A type that matches none
            // is rendered as SCREEN OFL text at the end.
            if (OMObjectId.IsOfType(dataType))
            {
                return OMObjectId.Upcast(dataType).ConvToSQL();
            }
            if (DTString.IsOfType(dataType))
            {
                return DTString.Upcast(dataType).Value();
            }
            if (Wahrheit.IsOfType(dataType)) // Order is important! (Wahrheit is also a OMEnumeration)
            {
                // Only 'J' or 'j' yields true; any other character yields false.
                var value = Wahrheit.Upcast(dataType).Value();
                return value == 'J' || value == 'j';
            }
            if (Schalter.IsOfType(dataType)) // Order is important! (Schalter is also a OMEnumeration)
            {
                var value = Schalter.Upcast(dataType).Value();
                // 'X', 'x' or the character with code 1 yield true; any other character yields
                // false.
                return value == 'X' || value == 'x' || value == '\x01';
            }
            // Enumerations are returned as their SCREEN OFL text, which GetApiValueByFieldId later
            // maps for enum attributes.
            if (OMEnumeration.IsOfType(dataType))
            {
                string valueAsString;
                dataType.ConvToOFL(out valueAsString, TLOutputFormat.EDevice.SCREEN);
                return valueAsString;
            }
            if (DTLong.IsOfType(dataType))
            {
                return DTLong.Upcast(dataType).Value();
            }
            if (DTShort.IsOfType(dataType))
            {
                return DTShort.Upcast(dataType).Value();
            }
            if (DTChar.IsOfType(dataType))
            {
                return DTChar.Upcast(dataType).Value();
            }
            if (Abrechnungsdatum.IsOfType(dataType))
            {
                // Accounting dates become yyyy-MM API strings rather than date objects.
                return dataType.IsDefined() ? ConvertMonthOfEmergenceToApiString(Abrechnungsdatum.Upcast(dataType).Value()) : null;
            }
            if (DTDate.IsOfType(dataType))
            {
                // Plain dates are returned as Date. CreateDataTransferObject formats such a value
                // when it is used as the Id.
                return dataType.IsDefined() ? (object)(Date)DTDate.Upcast(dataType).Value() : null;
            }
            if (DTDecimal.IsOfType(dataType))
            {
                return DTDecimal.Upcast(dataType).Value();
            }
            // default: convert to string
            string dataTypeAsString;
            dataType.ConvToOFL(out dataTypeAsString, TLOutputFormat.EDevice.SCREEN);
            return dataTypeAsString;
        }

        /// <summary>
        /// Check if attribute is an enumeration. Three-state enumerations have -1 as standard value.
        /// </summary>
        private static bool IsEnum(StimMetaAttribute stimAttribute)
        {
            // Any field id other than -1 counts as an enumeration, 0 included.
            return !(stimAttribute.EnumShortFieldId == -1);
        }

        /// <summary>
        /// Convert http request mode to internal request mode.
        /// </summary>
        /// <param name="modeFromConnect">Conncet http request mode.</param>
        /// <returns>Internal request mode.</returns>
        protected static RequestModes GetRequestMode(RequestMode modeFromConnect)
        {
            // Put and Patch both map to Update, and an unknown mode gives None rather than
            // throwing.
            switch (modeFromConnect)
            {
                case RequestMode.Get: return RequestModes.Read;
                case RequestMode.Post: return RequestModes.Create;
                case RequestMode.Put:
                case RequestMode.Patch: return RequestModes.Update;
                case RequestMode.Delete: return RequestModes.Delete;
                default: return RequestModes.None;
            }
        }

        /// <summary>
        /// Reads the reference-date custom parameter, which must be in yyyy-MM-dd form. A missing
        /// parameter raises a TechnicalException; a malformed one raises a ConceptualException
        /// naming the text given.
        /// </summary>
        protected Date GetDateFromCustomParameter()
        {
            DateTime date;

            String dateString;
            if (this.BusinessSubject.Repository.GetSingularContent<Parameter>().CustomParameters.TryGetValue("reference-date", out dateString))
            {
                if (!ConvertApiStringToDate(dateString, out date))
                {
                    throw new ConceptualException(
                        GeneralConstants.Messages.InvalidReferenceDate(dateString));
                }
            }
            else
            {
                throw new TechnicalException(
                    GeneralConstants.Messages.ReferenceDateMissing);
            }

            return date;
        }

        protected void EnsureReferenceDateNotSet()
        {
            // Meant for requests that must not carry a reference date. The key being present with
            // any value throws a TechnicalException.
            if (this.BusinessSubject.Repository.GetSingularContent<Parameter>().CustomParameters.ContainsKey("reference-date"))
            {
                throw new TechnicalException(
                    GeneralConstants.Messages.ReferenceDateMustNotBeSet);
            }
        }

        private void GetCentralClientsFromRepository(ICollection<CentralClient> aCentralClientsList)
        {
            DataPathList dataPathList;

            // Nothing is added when the target is null or the repository has no DataPathList.
            // Otherwise the clients of all data paths are added in list order.
            if (aCentralClientsList == null || !this.BusinessSubject.Repository.TryGetSingularContent(out dataPathList))
            {
                return;
            }

            foreach (CentralClient client in dataPathList.DataPaths.SelectMany(dataPath => dataPath.Clients))
            {
                aCentralClientsList.Add(client);
            }
        }

        /// <summary>
        /// Remove all given business object types from the repository.
        /// </summary>
        /// <param name="typesToRemove"></param>
        protected void CleanRepository(IEnumerable<Type> typesToRemove)
        {
            if (typesToRemove == null)
            {
                return;
            }

            // Reused via ref as the result buffer for each type. It is only read after
            // TryGetContent reports success.
            IEnumerable<BusinessObject> objectsToRemove = null;

            foreach (var t in typesToRemove)
            {
                if (this.BusinessSubject.Repository.TryGetContent(t, ref objectsToRemove))
                {
                    // ToList takes a snapshot, so removing items from the repository does not
                    // alter the sequence being iterated. Null entries are skipped.
                    foreach (var o in objectsToRemove.ToList())
                    {
                        if (o != null)
                        {
                            try
                            {
                                this.BusinessSubject.Repository.Remove(o);
                            }
                            catch (KeyNotFoundException)
                            {
                                // Custom extension may already have deleted the item, it should be tolerated.
                            }
                        }
                    }
                }
            }
        }

        protected void StoreResultsInRepository(IEnumerable<ServiceBusObject> resultList)
        {
            if (resultList == null)
            {
                return;
            }

            // Each object is stored on its own, in list order; a null list stores nothing.
            foreach (var item in resultList)
            {
                this.BusinessSubject.Repository.Store(item);
            }
        }

        /// <summary>
        /// Convert a string formated as ("yyyy-MM-dd") to a date.
        /// </summary>
        /// <param name="dateString">date as String ("yyyy-MM-dd")</param>
        /// <param name="date">converted date</param>
        /// <returns><c>true</c> if string could be converted to a date</returns>
        internal static bool ConvertApiStringToDate(string dateString, out DateTime date)
        {
            // The text must match yyyy-MM-dd exactly under the invariant culture. Extra text such
            // as a time part or surrounding spaces makes the parse fail and leaves date at its
            // default.
            return DateTime.TryParseExact(dateString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        /// <summary>
        /// Convert a string formated as ("MM/yyyy") to a date.
        /// </summary>
        /// <param name="monthString">month or with year as string ("MM/yyyy")</param>
        /// <param name="monthDate">converted month and year</param>
        /// <returns><c>true</c> if string could be converted to a date</returns>
        internal static bool ConvertLugOflStringToMonthOfEmergence(string monthString, out DateTime monthDate)
        {
            // Under the invariant culture the slash is a literal '/'. A month string carries no
            // day, so a successful parse always yields day 1 at midnight.
            return DateTime.TryParseExact(monthString, "MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out monthDate);
        }

        /// <summary>
        /// Convert a date to string formatted as ("dd.MM.yyyy") 
        /// </summary>
        /// <param name="date">date</param>
        /// <returns>converted date as string ("dd.MM.yyyy")</returns>
        internal static string ConvertDateToOflString(Date date)
        {
            return date.ToString(@"dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Convert a month and year to string formated as ("MM/yyyy") 
        /// </summary>
        /// <param name="monthDate">month and year</param>
        /// <returns>converted month and year as string ("MM/yyyy").</returns>
        internal static string ConvertMonthOfEmergenceToLugOflString(Date monthDate)
        {
            return monthDate.ToString(@"MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Convert a month and year to string formated as ("MM/yyyy") 
        /// </summary>
        /// <param name="monthDate">month and year</param>
        /// <returns>converted month and year as string ("MM/yyyy").</returns>
        internal static string ConvertMonthOfEmergenceToLugOflString(DateTime monthDate)
        {
            // The day and time of monthDate are dropped, which makes this the inverse of
            // ConvertLugOflStringToMonthOfEmergence.
            return monthDate.ToString(@"MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Convert a date to string formated as ISO 8601 ("yyyy-MM-dd")
        /// </summary>
        /// <param name="date">date</param>
        /// <returns>converted date as string ("yyyy-MM-dd")</returns>
        internal static string ConvertDateToApiString(Date date)
        {
            return date.ToString(@"yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Convert a string formated as ISO 8601 ("yyyy-MM") to a month and year.
        /// </summary>
        /// <param name="monthString">month as string ("yyyy-MM")</param>
        /// <param name="monthDate">converted month and year</param>
        /// <returns><c>true</c> if string could be converted to a month and year</returns>
        internal static bool ConvertApiStringToMonthOfEmergence(string monthString, out DateTime monthDate)
        {
            // A successful parse yields day 1 at midnight of that month.
            return DateTime.TryParseExact(monthString, "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out monthDate);
        }

        /// <summary>
        /// Convert a month and year to string formated as ISO 8601 ("yyyy-MM") 
        /// </summary>
        /// <param name="monthDate">month and year</param>
        /// <returns>converted month and year as string ("yyyy-MM")</returns>
        internal static string ConvertMonthOfEmergenceToApiString(DateTime monthDate)
        {
            // Uses composite formatting instead of a date pattern: the year is zero-padded to four
            // digits and the month to two, so March gives -03.
            return string.Format(CultureInfo.InvariantCulture, "{0:0000}-{1:00}", monthDate.Year, monthDate.Month);
        }

        /// <summary>
        /// Compares to dates only by month and year
        /// </summary>
        /// <param name="dateA"></param>
        /// <param name="dateB"></param>
        /// <returns><c>-1</c> if dateA larger then dateB</br>
        /// <c>0</c> for equal </br>
        /// <c>1</c> if dateA smaller then dateB</returns>
        internal static int CompareDatesByMonth(DateTime dateA, DateTime dateB)
        {
            // Only year and month are compared, so two dates in the same month are equal whatever
            // their day or time. An earlier month returns 1 and a later one returns -1; for
            // example, any date in an earlier year returns 1 whatever its month.
            if (dateA.Year < dateB.Year)
            {
                return 1;
            }

            if (dateA.Year > dateB.Year)
            {
                return -1;
            }

            if (dateA.Month < dateB.Month)
            {
                return 1;
            }

            if (dateA.Month > dateB.Month)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Checks if the given field can be set with the given value.
        /// </summary>
        /// <param name="input">string representation of the new field value</param>
        /// <param name="dataTypeClassId">Type of the field</param>
        /// <param name="propertyName">name of the property for the error message</param>
        /// <exception cref="ConceptualException">if the new value is not valid for this field</exception>
        internal static void ValidateField(string input, int dataTypeClassId, string propertyName)
        {
            // Builds a throwaway domain object of the given class and tries to set it from the OFL
            // text. Nothing is stored, only the success of the parse matters, and every wrapper is
            // disposed at the end.
            using (var outputFormat = TLOutputFormat.CreateInstance(TLOutputFormat.EOutputFormatType.OFL))
            {
                // The class id is narrowed to ushort, so an id above 65535 wraps around to a
                // different class id.
                using (OMObject domainObject = OMMeta.CreateInstance((ushort)dataTypeClassId))
                {
                    domainObject.ManageWrappeeLifetime(true);
                    using (OMDataType domainDataType = OMDataType.Upcast(domainObject))
                    {
                        // A false result from SetFromOFL becomes a ConceptualException naming
                        // propertyName.
                        if (!domainDataType.SetFromOFL(input, true, outputFormat))
                        {
                            throw new ConceptualException(GeneralConstants.Messages.FieldCouldNotBeSet(propertyName));
                        }
                    }
                }
            }
        }
    }
}
