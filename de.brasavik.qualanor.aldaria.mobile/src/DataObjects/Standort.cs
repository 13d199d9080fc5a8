/*
 * Pairs a MAUI Placemark, which holds address data, with a Location, which holds coordinates.
 */
using Microsoft.Maui.Devices.Sensors;

namespace de.brasavik.qualanor.aldaria.mobile.DataObjects;

public class Standort
{
	public Placemark Placemark { get; set; }
	public Location Location { get; set; }
}
