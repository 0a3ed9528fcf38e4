using System;

namespace Mellatra.Employees.Api.Client.v2Models.GeoDispatch
{
    /// <summary>
    /// Equality and hashing use only Latitude and Longitude; Time, Speed, Bearing, Course and
    /// Accuracy are ignored.
    /// </summary>
    public class GeoLocation
    {
        /// <summary>
        /// (greenwhich)datetime offset of the gps point
        /// </summary>
        public DateTimeOffset Time { get; set; }

        /// <summary>
        /// The degrees longitude (west-east position) of a terrestrial location
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// The latitude (north-south position) of a terrestrial location, measured in degrees north of the equator
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Speed, in meters per second over ground.
        /// </summary>
        public double? Speed { get; set; }

        /// <summary>
        /// Azimuth, angle in degrees to true north.
        /// </summary>
        public double? Bearing { get; set; }

        /// <summary>
        /// Direction of travel, in degrees.
        /// </summary>
        public double? Course { get; set; }

        /// <summary>
        /// Estimated accuracy of this location, in meters.
        /// </summary>
        public double? Accuracy { get; set; }

        /// <summary>
        /// Create empty geolocation with current time and NaN longitude and latitude
        /// </summary>
        public GeoLocation() : this(DateTimeOffset.Now, double.NaN, double.NaN) { }

        /// <summary>
        /// Create geolocation instance
        /// </summary>
        /// <param name="latitude">latitude</param>
        /// <param name="longitude">longitude</param>
        public GeoLocation(DateTimeOffset time, double latitude, double longitude)
        {
            Time = time;
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Get distance beetween two locations
        /// </summary>
        /// <param name="other">other location</param>
        /// <returns></returns>
        public double GetDistanceTo(GeoLocation other)
        {
            // Default-constructed instances have NaN coordinates and are rejected here. A null
            // other throws before this check.
            if (double.IsNaN(Latitude) || double.IsNaN(Longitude) || double.IsNaN(other.Latitude) || double.IsNaN(other.Longitude))
            {
                throw new ArgumentException("Argument latitude or longitude is not a number");
            }

            // Degrees to radians; for example, 90 degrees becomes π/2.
            double d1 = this.Latitude * (Math.PI / 180.0);
            double num1 = this.Longitude * (Math.PI / 180.0);
            double d2 = other.Latitude * (Math.PI / 180.0);
            double num2 = other.Longitude * (Math.PI / 180.0) - num1;
            // Haversine term, ranging from 0 for the same point to 1 for antipodal points.
            double d3 = Math.Pow(Math.Sin((d2 - d1) / 2.0), 2.0) + Math.Cos(d1) * Math.Cos(d2) * Math.Pow(Math.Sin(num2 / 2.0), 2.0);

            // The central angle times a fixed radius of 6376500 m gives metres. Two points one
            // degree of latitude apart come to about 111,291 m.
            return 6376500.0 * (2.0 * Math.Atan2(Math.Sqrt(d3), Math.Sqrt(1.0 - d3)));
        }

        /// <summary>
        /// unique hash code based on latutide and longitude
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            // Equal coordinates give equal hashes, as Equals requires. Points with latitude and
            // longitude swapped collide.
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }

        /// <summary>
        /// Check if two locations are equal
        /// </summary>
        /// <param name="obj">to match againt this object</param>
        /// <returns>is equal</returns>
        public override bool Equals(object obj)
        {
            // Objects that are not a GeoLocation become null here and compare unequal.
            return Equals(obj as GeoLocation);
        }

        /// <summary>
        /// Check if two geolocatiion are equal
        /// </summary>
        /// <param name="other">other geolocation</param>
        /// <returns></returns>
        public bool Equals(GeoLocation other)
        {
            //Check whether the compared object is null.
            if (Object.ReferenceEquals(other, null)) return false;

            //Check whether the latitude properties are equal.
            if (!this.Latitude.Equals(other.Latitude)) return false;

            //Check whether the longitude properties are equal.
            return this.Longitude.Equals(other.Longitude);
        }

        public static bool operator ==(GeoLocation left, GeoLocation right)
        {
            // A null left operand is handled here, so Equals is never called on null. Two nulls
            // are equal.
            if (object.ReferenceEquals(left, null))
            {
                return object.ReferenceEquals(right, null);
            }

            // double.Equals treats NaN as equal to NaN, so two default-constructed instances
            // compare equal.
            return left.Equals(right);
        }


        public static bool operator !=(GeoLocation left, GeoLocation right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            // string.Format uses the current culture, so the decimal separator can vary between
            // machines.
            return string.Format("Latitude={0}, Longitude={1}", Latitude, Longitude);
        }
    }
}
