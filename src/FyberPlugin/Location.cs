/*
 * Holds a longitude and latitude pair; the values are not range-checked.
 */
namespace FyberPlugin
{
	public class Location
	{
		public double Long { get; set; }
		public double Lat { get; set; }
	}
}
