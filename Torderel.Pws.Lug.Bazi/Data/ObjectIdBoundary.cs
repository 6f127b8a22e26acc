namespace Torderel.Pws.Lug.Bazi.Data
{
    /// <summary>
    /// This Type is used to hold the values of the numbers range.
    /// </summary>
    public class ObjectIdBoundary
    {
        /// <summary>
        /// Gets or sets the client number from the matching ObjectId.
        /// </summary>
        public int ClientNumber { get; set; }

        /// <summary>
        /// Gets or sets the lower boundary (highest number of the range).
        /// </summary>
        public long LowerBoundary { get; set; }

        /// <summary>
        /// Gets or sets the upper boundary (lowest number of the range).
        /// </summary>
        public long UpperBoundary { get; set; }
    }
}
