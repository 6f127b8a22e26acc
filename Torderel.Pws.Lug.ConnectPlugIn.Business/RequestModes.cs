/*
 * Flags enum of request modes. Each single mode has its own bit (1, 2, 4, 8), so modes can be
 * combined with the | operator. CreateOrUpdate is Create | Update, which equals 6.
 */
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
	[Flags]
	public enum RequestModes
	{
		/// <summary>No request mode</summary>
		None = 0,

		/// <summary>Export (read) underlying data layer objects (e.g. employees, demographics)</summary>
		Read = 1,

		/// <summary>Create underlying data layer objects</summary>
		Create = 2,

		/// <summary>Write (update) underlying data layer objects</summary>
		Update = 4,
        
        /// <summary>Create or (overwrite) underlying data layer objects</summary>
        CreateOrUpdate = Create | Update,

		/// <summary>Delete underlying data layer objects</summary>
		Delete = 8,
	}
}
