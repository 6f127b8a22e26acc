/*
 * Builds a registry of extensions by reflection and serves lookups from it. The constructor
 * instantiates every concrete class whose namespace starts with this class's namespace, using its
 * parameterless constructor. Each instance is filed under exactly one of three kinds, checked in
 * order: PersAgg extensions keyed by ClassId, business-object extensions keyed by Type, and
 * data-provider extensions keyed by API version. Dictionary.Add throws on a duplicate key, so two
 * extensions that claim the same key make construction fail. All lookups lock on the instance and
 * return null when nothing matches.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

	sealed class GenericExtensionsCollection
	{
		private readonly IDictionary<int, PersAggExtensionBase> persAggExtensions = new Dictionary<int, PersAggExtensionBase>();

		private readonly IDictionary<Type, BusinessObjectExtensionBase> businessObjectExtensions = new Dictionary<Type, BusinessObjectExtensionBase>();

		private readonly IDictionary<int, DataProviderExtensionBase> dataProviderExtensions = new Dictionary<int, DataProviderExtensionBase>();

		public GenericExtensionsCollection()
		{
			var typesInThisAssembly = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && !t.IsAbstract && IsInThisNamespace(t));
			lock (this)
			{
				foreach (var type in typesInThisAssembly)
				{
					if (typeof(PersAggExtensionBase).IsAssignableFrom(type))
					{
						this.RegisterPersAggExtension(Activator.CreateInstance(type) as PersAggExtensionBase);
					}
					else if (typeof(BusinessObjectExtensionBase).IsAssignableFrom(type))
					{
						this.RegisterBusinessObjectExtension(Activator.CreateInstance(type) as BusinessObjectExtensionBase);
					}
					else if (typeof(DataProviderExtensionBase).IsAssignableFrom(type))
					{
						this.RegisterDataProviderExtension(Activator.CreateInstance(type) as DataProviderExtensionBase);
					}
				}
			}
		}

		public PersAggExtensionBase GetPersAggExtension(int apiVersion, int classId)
		{
			lock (this)
			{
				PersAggExtensionBase extension;
				if (this.persAggExtensions.TryGetValue(classId, out extension))
				{
					// An extension whose ApiVersions is null serves every API version. Otherwise
					// the requested version must be listed, or null is returned even though the
					// class id matched.
					if (extension.ApiVersions == null || extension.ApiVersions.Contains(apiVersion))
					{
						return extension;
					}
				}
			}

			return null;
		}

		public BusinessObjectExtensionBase GetBusinessObjectExtension(Type businessObjectType)
		{
			lock (this)
			{
				BusinessObjectExtensionBase extension;
				if (this.businessObjectExtensions.TryGetValue(businessObjectType, out extension))
				{
					return extension;
				}
			}

			return null;
		}

		public DataProviderExtensionBase GetDataProviderExtension(int apiVersion)
		{
			lock (this)
			{
				DataProviderExtensionBase extension;
				if (this.dataProviderExtensions.TryGetValue(apiVersion, out extension))
				{
					return extension;
				}
			}

			return null;
		}

		private static bool IsInThisNamespace(Type t)
		{
			// This is an ordinal prefix match, so nested namespaces count, and so does any
			// namespace whose name merely begins with the same text.
			return t != null && t.Namespace != null && t.Namespace.StartsWith(typeof(GenericExtensionsCollection).Namespace ?? string.Empty, StringComparison.Ordinal);
		}

		private void RegisterPersAggExtension(PersAggExtensionBase extension)
		{
			this.persAggExtensions.Add(extension.ClassId, extension);
		}

		private static int GetBusinessObjectApiVersion(Type businessObjectType)
		{
			if (businessObjectType == null)
			{
				return 1;
			}

			var apiAttribute = businessObjectType.GetCustomAttribute<ApiVersionAttribute>();
			// A null type, or a type without ApiVersionAttribute, counts as version 1.
			return apiAttribute?.Version ?? 1;
		}

		private void RegisterBusinessObjectExtension(BusinessObjectExtensionBase extension)
		{
			// Each instance holds only one BusinessObjectVersion, so one instance is needed per
			// version. Types that share a version share an instance. For types A (v1), B (v2) and
			// C (v1): A takes the original instance as v1, B gets a new instance as v2, and C
			// reuses the v1 instance. When BusinessObjectTypes is set, BusinessObjectType is not
			// used as a key.
			if (extension.BusinessObjectTypes != null)
			{
				var versionDictionary = new Dictionary<int, BusinessObjectExtensionBase>();
				var currentExtension = extension;
				foreach (var businessObjectType in extension.BusinessObjectTypes)
				{
					var apiVersion = GetBusinessObjectApiVersion(businessObjectType);

					if (!versionDictionary.TryGetValue(apiVersion, out var versionedExtension))
					{
						if (currentExtension == null)
						{
							currentExtension = Activator.CreateInstance(extension.GetType()) as BusinessObjectExtensionBase;
						}

						versionDictionary[apiVersion] = currentExtension;
					}
					else
					{
						currentExtension = versionedExtension;
					}

					if (currentExtension != null)
					{
						currentExtension.BusinessObjectVersion = apiVersion;
						this.businessObjectExtensions.Add(businessObjectType, currentExtension);
						// Clearing this forces the next unseen version to create a fresh instance
						// instead of overwriting the version of one already registered.
						currentExtension = null;
					}
				}
			}
			else if (extension.BusinessObjectType != null)
			{
				extension.BusinessObjectVersion = GetBusinessObjectApiVersion(extension.BusinessObjectType);
				this.businessObjectExtensions.Add(extension.BusinessObjectType, extension);
			}
		}

		private void RegisterDataProviderExtension(DataProviderExtensionBase extension)
		{
			// An extension with null ApiVersions is never registered. Otherwise the same instance
			// is stored under each listed version.
			if (extension.ApiVersions != null)
			{
				foreach (var apiVersion in extension.ApiVersions)
				{
					this.dataProviderExtensions.Add(apiVersion, extension);
				}
			}
		}
	}
}
