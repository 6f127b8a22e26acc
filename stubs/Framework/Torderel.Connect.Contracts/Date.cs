/*
 * Stand-in for the Connect service bus: a calendar date without a time of day.
 */
using System;
using System.Runtime.Serialization;

namespace Torderel.Connect.Contracts
{
    /// <summary>
    /// Converting from a DateTime keeps only the date part, and ToString without arguments writes
    /// it as yyyy-MM-dd.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct Date
    {
        [DataMember]
        private DateTime value;

        public Date(int year, int month, int day)
        {
            this.value = new DateTime(year, month, day);
        }

        public int Year => this.value.Year;

        public int Month => this.value.Month;

        public int Day => this.value.Day;

        public static implicit operator Date(DateTime dateTime)
        {
            return new Date(dateTime.Year, dateTime.Month, dateTime.Day);
        }

        public static explicit operator DateTime(Date date)
        {
            return date.value;
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return this.value.ToString(format, formatProvider);
        }

        public override string ToString()
        {
            return this.value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
