/*
 * Routes the plug-in's extension hooks to the extension registered for a persistent aggregation
 * class id, a business object type or an API version, and falls back to the caller's default
 * behaviour when none exists. All three lookups go through one GenericExtensionsCollection
 * obtained in the constructor. Each lookup caches its last key and result, so repeated calls for
 * the same key skip the lookup. A facade is built either with a RequestContext, which the pers
 * agg, message and batch-result members read, or with a BatchRequestContext, which the batch-list
 * members pass on; the other context stays null.
 */
using System;

using Torderel.Framework.ServiceBus;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Message;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class GenericExtensionsFacade
    {
        /// <summary>
        /// The extension object
        /// </summary>
        private PersAggExtensionBase currentPersAggExtension;
        /// <summary>
        /// The class id
        /// </summary>
        private int currentPersAggClassId;
        /// <summary>
        /// The extension object
        /// </summary>
        private BusinessObjectExtensionBase currentBusinessObjectExtension;
        /// <summary>
        /// The business object type
        /// </summary>
        private Type currentBusinessObjectType;
        /// <summary>
        /// The API version
        /// </summary>
        private int currentApiVersion;
        /// <summary>
        /// The extension object
        /// </summary>
        private DataProviderExtensionBase currentDataProviderExtension;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericExtensionsFacade"/> class.
        /// </summary>
        public GenericExtensionsFacade()
        {
            // The collection is fetched once here and backs all three lookup methods.
            GenericExtensionsCollection = LugEnvironment.CreateOrReuseGenericExtensionsCollection();
            // -1 marks the pers agg cache as empty, so the first GetPersAggExtension call performs
            // a lookup. currentApiVersion starts at 0, which GetDataProviderExtension never uses
            // as a key.
            this.currentPersAggClassId = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericExtensionsFacade"/> class.
        /// </summary>
        /// <param name="requestContext">The request context.</param>
        public GenericExtensionsFacade(RequestContext requestContext)
            : this()
        {
            // Only RequestContext is set, so BatchRequestContext stays null and the batch-list
            // members forward null to extensions.
            RequestContext = requestContext;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericExtensionsFacade" /> class.
        /// </summary>
        /// <param name="batchRequestContext">The batch request context.</param>
        public GenericExtensionsFacade(BatchRequestContext batchRequestContext)
            : this()
        {
            // Only BatchRequestContext is set and RequestContext stays null. Members that read
            // RequestContext.ApiVersion (the pers agg members, OnCreateMessage and
            // CreateBatchResult) therefore need a facade built with the RequestContext
            // constructor.
            BatchRequestContext = batchRequestContext;
        }

        /// <summary>
        /// Gets the request context.
        /// </summary>
        /// <value>The request context.</value>
        private RequestContext RequestContext { get; }

        /// <summary>
        /// Gets the batch request context.
        /// </summary>
        /// <value>The batch request context.</value>
        private BatchRequestContext BatchRequestContext { get; }

        /// <summary>
        /// Gets the generic extensions collection.
        /// </summary>
        /// <value>The generic extensions collection.</value>
        private GenericExtensionsCollection GenericExtensionsCollection { get; }

        /// <summary>
        /// Gets the pers agg extension.
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <returns></returns>
        private PersAggExtensionBase GetPersAggExtension(int classId)
        {
            // The lookup runs only when the class id changes, and a cached null is reused too.
            // Example: ids 514, 514, 680 cause two lookups.
            if (this.currentPersAggClassId != classId)
            {
                // The API version comes from the get-only RequestContext, so it cannot change
                // between calls and classId alone serves as the cache key.
                this.currentPersAggExtension = this.GenericExtensionsCollection.GetPersAggExtension(RequestContext.ApiVersion, classId);
            }

            // The key is stored even when the lookup returned null.
            this.currentPersAggClassId = classId;

            return this.currentPersAggExtension;
        }

        /// <summary>
        /// Gets the business object extension.
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        /// <returns></returns>
        private BusinessObjectExtensionBase GetBusinessObjectExtension(Type businessObjectType)
        {
            // Same caching, keyed by Type. A null type on a fresh facade matches the null default
            // and yields null without a lookup.
            if (this.currentBusinessObjectType != businessObjectType)
            {
                this.currentBusinessObjectExtension = this.GenericExtensionsCollection.GetBusinessObjectExtension(businessObjectType);
            }

            this.currentBusinessObjectType = businessObjectType;

            return this.currentBusinessObjectExtension;
        }

        /// <summary>
        /// Gets the data provider extension.
        /// </summary>
        /// <param name="apiVersion">The API version.</param>
        /// <returns></returns>
        private DataProviderExtensionBase GetDataProviderExtension(int apiVersion)
        {
            // Zero or negative versions have no extension. Returning before the cache check keeps
            // the initial currentApiVersion of 0 from ever counting as a cached key.
            if (apiVersion <= 0)
            {
                return null;
            }

            // Example: versions 2, 2, 1 cause two lookups.
            if (this.currentApiVersion != apiVersion)
            {
                this.currentDataProviderExtension = this.GenericExtensionsCollection.GetDataProviderExtension(apiVersion);
            }

            this.currentApiVersion = apiVersion;

            return this.currentDataProviderExtension;
        }

        /// <summary>
        /// Creates the select filter.
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <param name="filterId"></param>
        /// <param name="defaultCreateFilter">The extension method.</param>
        /// <returns></returns>
        public string CreateSelectFilter(int classId, string filterId, Func<string> defaultCreateFilter)
        {
            // Without an extension, the caller's default filter is built. With one, the extension
            // decides whether to call defaultCreateFilter at all; the extensions that build
            // object-id or Zaehler filters never call it.
            var persAggExtension = GetPersAggExtension(classId);

            return persAggExtension == null
                ? defaultCreateFilter()
                : persAggExtension.CreateSelectFilter(RequestContext, filterId, defaultCreateFilter);
        }

        /// <summary>
        /// Creates the select filter sub pers agg.
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <param name="currentHandle">The current handle.</param>
        /// <param name="defaultCreateFilterSubPersAgg">The default create filter sub pers agg.</param>
        /// <returns></returns>
        public string CreateSelectFilterSubPersAgg(int classId, CDLCIEL_HandleAggHandle currentHandle, Func<string> defaultCreateFilterSubPersAgg)
        {
            var persAggExtension = GetPersAggExtension(classId);

            // Same fallback pattern for filters of sub aggregations, with the current handle
            // passed through.
            return persAggExtension == null
                ? defaultCreateFilterSubPersAgg()
                : persAggExtension.CreateSelectFilterSubPersAgg(RequestContext, currentHandle, defaultCreateFilterSubPersAgg);
        }

        /// <summary>
        /// Called before [create new pers agg handle].
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <param name="parameter">The parameter.</param>
        public void BeforeCreateNewPersAggHandle(int classId, BeforeCreateNewPersAggHandleParams parameter)
        {
            var persAggExtension = GetPersAggExtension(classId);

            // Hooks without a result are skipped when no extension exists.
            persAggExtension?.BeforeCreateNewPersAggHandle(RequestContext, parameter);
        }

        /// <summary>
        /// Called after [create new pers agg handle].
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <param name="handle">The handle.</param>
        public void AfterCreateNewPersAggHandle(int classId, CDLCIEL_HandleAggHandle handle)
        {
            var persAggExtension = GetPersAggExtension(classId);

            // Runs once the handle exists, so the extension receives the created handle.
            persAggExtension?.AfterCreateNewPersAggHandle(RequestContext, handle);
        }

        /// <summary>
        /// Determines whether [is enum like client setting] [the specified class id].
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <param name="fieldId">The field id.</param>
        /// <param name="propertyValue">The property value.</param>
        /// <returns>
        ///   <c>true</c> if [is enum like client setting] [the specified class id]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEnumLikeClientSetting(int classId, int fieldId, object propertyValue)
        {
            var persAggExtension = GetPersAggExtension(classId);

            // Without an extension, the value is not treated as an enum-like client setting.
            return persAggExtension?.IsEnumLikeClientSetting(RequestContext, fieldId, propertyValue) ?? false;
        }

        /// <summary>
        /// Gets the enum like client setting.
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <param name="fieldId">The field id.</param>
        /// <param name="propertyValue">The property value.</param>
        /// <returns></returns>
        public string GetEnumLikeClientSetting(int classId, int fieldId, string propertyValue)
        {
            var persAggExtension = GetPersAggExtension(classId);

            // Without an extension, the property value is returned unchanged.
            return persAggExtension == null
                ? propertyValue
                : persAggExtension.GetEnumLikeClientSetting(RequestContext, fieldId, propertyValue);
        }
        
        #region members of BusinessObjectExtensionBase

        /// <summary>
        /// Called when [complete binding info].
        /// </summary>
        /// <param name="businessObjectType">The business object.</param>
        /// <param name="repository">The repository.</param>
        public void OnCompleteContextGraph(Type businessObjectType, IRepository repository)
        {
            // Every business object hook first resolves its extension by type through the cached
            // lookup, so consecutive calls for one type share a single lookup.
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            businessObjectExtension?.OnCompleteContextGraph(RequestContext, repository);
        }

        /// <summary>
        /// Called when [complete value dictionary].
        /// </summary>
        /// <param name="businessObjectType">The business object.</param>
        public void OnCompleteValueDictionary(Type businessObjectType)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            // With no extension, the value dictionary stays as the caller built it.
            businessObjectExtension?.OnCompleteValueDictionary(RequestContext);
        }

        /// <summary>
        /// Called when [on complete business hierarchy].
        /// </summary>
        /// <param name="businessObjectType">The business object.</param>
        public void OnCompleteBusinessHierarchy(Type businessObjectType)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            businessObjectExtension?.OnCompleteBusinessHierarchy(RequestContext);
        }

        /// <summary>
        /// Called on set property.
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        /// <param name="propertyFieldId">The property field id.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public object OnSetProperty(Type businessObjectType, int propertyFieldId, object value)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);

            // Without an extension, the value is stored as given; an extension may return a
            // converted value instead.
            return businessObjectExtension == null
                ? value
                : businessObjectExtension.OnSetProperty(RequestContext, propertyFieldId, value);
        }

        /// <summary>
        /// Called before store business object.
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        public void BeforeStoreBusinessObject(Type businessObjectType)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            businessObjectExtension?.BeforeStoreBusinessObject(RequestContext);
        }

        /// <summary>
        /// Called after [data transfer object created].
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        /// <param name="dataTransferObject">The data transfer object.</param>
        public void OnDataTransferObjectCreated(Type businessObjectType, ServiceBusObject dataTransferObject)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            // With an extension, the facade does not add the transfer object itself, so it reaches
            // ResultList only through the extension.
            if (businessObjectExtension != null)
            {
                businessObjectExtension.OnDataTransferObjectCreated(RequestContext, dataTransferObject);
            }
            else
            {
                // Without an extension, the facade appends the transfer object to the result list
                // directly.
                RequestContext.ResultList.Add(dataTransferObject);
            }
        }
        
        /// <summary>
        /// Called when [calculate batch list indexes].
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        /// <param name="indexedList">The indexed list.</param>
        /// <returns></returns>
        public System.Collections.Generic.IEnumerable<System.Tuple<ServiceBusObject, int>> SortBatchList(Type businessObjectType, System.Collections.Generic.IEnumerable<System.Tuple<ServiceBusObject, int>> indexedList)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);

            // Falls back to the original order both when no extension exists and when the
            // extension returns null.
            return businessObjectExtension?.SortBatchList(BatchRequestContext, indexedList) ?? indexedList;
        }

        /// <summary>
        /// Called before [process batch list element].
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        /// <param name="batchListElement"></param>
        public void BeforeProcessBatchListElement(Type businessObjectType, ServiceBusObject batchListElement)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            // Batch hooks pass BatchRequestContext, which is null on a facade built with a
            // RequestContext.
            businessObjectExtension?.BeforeProcessBatchListElement(BatchRequestContext, batchListElement);
        }

        /// <summary>
        /// Called when [batch list element exception].
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        /// <param name="batchListElement"></param>
        /// <param name="exception">The batch list element exception.</param>
        public void OnBatchListElementException(Type businessObjectType, ServiceBusObject batchListElement, LugException exception)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            // Lets the extension react to one element's exception. With no extension, nothing
            // happens here and the facade does not rethrow.
            businessObjectExtension?.OnBatchListElementException(BatchRequestContext, batchListElement, exception);
        }

        /// <summary>
        /// Called when [batch list element create the request context].
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        /// <param name="batchListElementRequestContext"></param>
        public void BeforeBuildUpPrimaryBusinessHierarchyForBatchListElement(Type businessObjectType, RequestContext batchListElementRequestContext)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            // Runs before the primary business hierarchy of one batch element is built, with that
            // element's own request context.
            businessObjectExtension?.BeforeBuildUpPrimaryBusinessHierarchyForBatchListElement(BatchRequestContext, batchListElementRequestContext);
        }

        /// <summary>
        /// Called when [batch list element create the request context].
        /// </summary>
        /// <param name="businessObjectType">Type of the business object.</param>
        /// <param name="batchListElementRequestContext"></param>
        public void AfterBuildUpPrimaryBusinessHierarchyForBatchListElement(Type businessObjectType, RequestContext batchListElementRequestContext)
        {
            var businessObjectExtension = GetBusinessObjectExtension(businessObjectType);
            // Counterpart that runs after the hierarchy is built.
            businessObjectExtension?.AfterBuildUpPrimaryBusinessHierarchyForBatchListElement(BatchRequestContext, batchListElementRequestContext);
        }

        #endregion

        /// <summary>
        /// Called when [create message].
        /// </summary>
        /// <param name="message">The message.</param>
        public ProcessMessage OnCreateMessage(ProcessMessage message)
        {
            // The extension is looked up by RequestContext.ApiVersion. A version of 0 or less, or
            // one without an extension, leaves the message unchanged.
            var dataProviderExtension = GetDataProviderExtension(RequestContext.ApiVersion);

            return dataProviderExtension == null
                ? message
                : dataProviderExtension.OnCreateMessage(RequestContext, message);
        }

        /// <summary>
        /// Creates the batch result.
        /// </summary>
        /// <param name="batchObjectType">The type of the batch object.</param>
        /// <returns></returns>
        public ServiceBusObject CreateBatchResult(Type batchObjectType)
        {
            var dataProviderExtension = GetDataProviderExtension(RequestContext.ApiVersion);

            // Returns null when the API version has no extension; an extension may also return
            // null, as the version 2 one does outside a batch.
            return dataProviderExtension?.CreateBatchResult(RequestContext, batchObjectType);
        }
    }
}
