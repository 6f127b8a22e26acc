/*
 * Keys of the objects that data providers and extensions share through a request context.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal static class GenericKeyConstants
    {
        /// <summary>The BatchRequestContext of the batch a request context belongs to.</summary>
        public const string BatchRequestContext = "BatchRequestContext";
    }
}
