/*
 * Serves as the base for hooks that take part in handling one class of person aggregates,
 * identified by ClassId. Every hook has a neutral default: the filter builders return what the
 * supplied default factory produces, the enum-like client-setting check answers false and passes
 * the value through, and the before- and after-creation hooks do nothing. A subclass therefore
 * overrides only the steps it changes.
 */
using System;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Message;
using Torderel.Connect.Contracts.Parameters;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Basis.IamHelper;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal abstract class PersAggExtensionBase
    {
        public abstract int ClassId { get; }

        public virtual int[] ApiVersions
        {
            get { return null; }
        }

        public virtual string CreateSelectFilter(RequestContext requestContext, string filterId, Func<string> defaultCreateFilter)
        {
            // The caller's default factory is invoked on each call, so an override can wrap its
            // result or build a different filter instead.
            return defaultCreateFilter.Invoke();
        }

        public virtual string CreateSelectFilterSubPersAgg(RequestContext requestContext,
            CDLCIEL_HandleAggHandle currentHandle, Func<string> defaultCreateFilterSubPersAgg)
        {
            return defaultCreateFilterSubPersAgg.Invoke();
        }

        public virtual void BeforeCreateNewPersAggHandle(RequestContext requestContext, BeforeCreateNewPersAggHandleParams parameter)
        {
        }

        public virtual string GetEnumLikeClientSetting(RequestContext requestContext, int fieldId, string propertyValue)
        {
            return propertyValue;
        }

        /// <summary>
        /// Because this answers false while GetEnumLikeClientSetting returns the value unchanged,
        /// no field is treated as an enum-like client setting by default.
        /// </summary>
        public virtual bool IsEnumLikeClientSetting(RequestContext requestContext, int fieldId, object propertyValue)
        {
            return false;
        }

        public virtual void AfterCreateNewPersAggHandle(RequestContext requestContext, CDLCIEL_HandleAggHandle handle)
        {
        }
    }
}
