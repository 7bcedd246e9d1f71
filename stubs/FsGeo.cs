// Stand-in for the host program's library WelviTro.FsGeo: points and great-circle distances.
using System;

namespace WelviTro.FsGeo
{
	public class Geopoint
	{
		public Geopoint(double deg_lat, double deg_lon)
		{
			Deg_lat = deg_lat;
			Deg_lon = deg_lon;
		}
		public double Deg_lat { get; }
		public double Deg_lon { get; }
	}

	public static class GeoUtil
	{
		const double EarthRadius = 6371000.0;

		/// <summary>Great-circle distance in metres (haversine).</summary>
		public static double Distance(Geopoint a, Geopoint b)
		{
			double la1 = a.Deg_lat * Math.PI / 180, la2 = b.Deg_lat * Math.PI / 180;
			double dla = la2 - la1, dlo = (b.Deg_lon - a.Deg_lon) * Math.PI / 180;
			double h = Math.Sin(dla / 2) * Math.Sin(dla / 2) + Math.Cos(la1) * Math.Cos(la2) * Math.Sin(dlo / 2) * Math.Sin(dlo / 2);
			return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
		}
	}
}
