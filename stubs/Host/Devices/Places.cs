// Host device stand-in: the GPS map data, the places the device's geocoder knows (streets of the firm's area).
using Xamarin.Essentials;

namespace Host.Devices
{
    /// <summary>
    /// Seeds the geocoder with five fixed addresses; each placemark's feature name is its house
    /// number.
    /// </summary>
    public static class Places
    {
        internal static void Load()
        {
            Add(37.9891, 23.7405, "ΛΕΩΦ. ΑΛΕΞΑΝΔΡΑΣ", "45", "11473", "ΑΜΠΕΛΟΚΗΠΟΙ");
            Add(37.9879, 23.7572, "ΜΕΣΟΓΕΙΩΝ", "20", "11526", "ΑΜΠΕΛΟΚΗΠΟΙ");
            Add(37.9998, 23.7376, "ΦΩΚΙΩΝΟΣ ΝΕΓΡΗ", "12", "11361", "ΚΥΨΕΛΗ");
            Add(38.0739, 23.8108, "ΚΟΛΟΚΟΤΡΩΝΗ", "8", "14562", "ΚΗΦΙΣΙΑ");
            Add(37.9425, 23.6468, "ΑΚΤΗ ΜΙΑΟΥΛΗ", "30", "18538", "ΠΕΙΡΑΙΑΣ");
        }

        static void Add(double latitude, double longitude, string street, string number, string postalCode, string town) =>
            Geocoding.Places.Add(new System.Collections.Generic.KeyValuePair<Location, Placemark>(new Location(latitude, longitude),
                new Placemark { Thoroughfare = street, SubThoroughfare = number, PostalCode = postalCode, Locality = town, FeatureName = number }));
    }
}
