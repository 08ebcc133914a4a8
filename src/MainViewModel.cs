/*
 * Downloads the game's server status page, parses it into ServerStatus records and groups them by
 * location for the pages to bind to. LoadData clears IsDataLoaded, awaits LoadServersAsync, and
 * sets the flag again only if at least one location group was built. LoadServersAsync awaits
 * QueryServerStatusAsync, then adds one ItemViewModel per record to the ZoneItems group keyed by
 * its Location. It then adds one Zones entry per group key, so both collections hold the same
 * count after a load. When there is no network or the download fails with a WebException, a single
 * placeholder record is returned instead of parsed data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Microsoft.Phone.Net.NetworkInformation;
using System.Threading.Tasks;

namespace WP7_SwtorServerStatus
{
    public class MainViewModel : INotifyPropertyChanged
    {
        public class ServerStatus
        {
            public string Name;
            public string Status;
            public string Population;
            public string PopulationValue;
            public string Type;
            public string Location;
            public string Language;
            public DateTime LastUpdate;

            public override string ToString()
            {
                // Builds the multi-line text used as LineThree of each item; Type and
                // PopulationValue are not included, and LastUpdate uses the "G" format of the
                // current culture.
                return String.Format("name : {0}\r\nstatus : {1}\r\npopulation : {2}\r\nlocation : {3}\r\nlanguage : {4}\r\nlast update: {5}",
                    Name, Status, Population, Location, Language, LastUpdate.ToString("G"));
            }
        }

        public MainViewModel()
        {
            this.Zones = new ObservableCollection<ItemViewModel>();
            this.ZoneItems = new Dictionary<string, ObservableCollection<ItemViewModel>>();
        }

        public ObservableCollection<ItemViewModel> Zones { get; private set; }
        public Dictionary<string, ObservableCollection<ItemViewModel>> ZoneItems { get; private set; }
        public ServerStatus[] ServerStatusCollection { get; private set; }

        private string _sampleProperty = "Sample Runtime Property Value";
        public string SampleProperty
        {
            get
            {
                return _sampleProperty;
            }
            set
            {
                if (value != _sampleProperty)
                {
                    _sampleProperty = value;
                    NotifyPropertyChanged("SampleProperty");
                }
            }
        }

        /// <summary>
        /// True only after a load that produced at least one location group.
        /// </summary>
        public bool IsDataLoaded { get; private set; }

        public async Task LoadData()
        {
            // Cleared before the await, so code checking the flag during a load sees false.
            IsDataLoaded = false;
            await LoadServersAsync();
            // A page with no matching lines gives an empty array and no groups, so the flag stays
            // false and the next page load tries again.
            if (ZoneItems.Count > 0)
            {
                IsDataLoaded = true;
            }
        }

        async Task<ServerStatus[]> QueryServerStatusAsync()
        {
            WebClient client = new WebClient();

            string url = "http://www.swtor.com/server-status";
            // A device with no network gets one record, grouped under the location "not
            // connected", without trying the download.
            bool connected = NetworkInterface.NetworkInterfaceType != NetworkInterfaceType.None;
            ServerStatus[] ret;
            if( !connected )
            {
                ret = new ServerStatus[] {
                        new ServerStatus
                        {
                            Name = "not connected",
                            Status = "you are not connected",
                            Population = "",
                            Location = "not connected",
                            Language = "english",
                            LastUpdate = DateTime.Now
                        }
                };
                return ret;
            }

            try
            {
                // Only a WebException is turned into a record below; any other exception from the
                // download or the parsing passes to the caller.
                string data = await client.DownloadStringTaskAsync(new Uri(url));
                // The parsing runs on a thread-pool task through TaskEx.Run; the lambda reads the
                // downloaded text and this instance's mapping helpers.
                Func<ServerStatus[]> query_func = () => {
                    List<ServerStatus> parsedData = new List<ServerStatus>();
                    string matchServer = "serverBody.*data-name=";
                    string matchOffline = "<title>.*Site Unavailable";
                    Regex regexServer = new Regex(matchServer);
                    Regex regexOffline = new Regex(matchOffline);
                    // Splitting on '\n' only means every attribute of a server must sit on the
                    // same line as its serverBody marker.
                    string[] lines = data.Split(new char[] { '\n' });
                    foreach (var line in lines)
                    {
                        // Tested before the offline pattern, so a line matching both counts as a
                        // server.
                        if (regexServer.IsMatch(line))
                        {
                            // Each attribute is read by its own pattern, and a missing one yields
                            // an empty string. For population="3", Population becomes "heavy" and
                            // PopulationValue keeps the raw "3".
                            parsedData.Add(new ServerStatus
                            {
                                Name = GetNamedMatch("name", line, "name=\"(?<name>[^\"]+)\"").ToLowerInvariant(),
                                Status = GetNamedMatch("status", line, "status=\"(?<status>[^\"]+)\"").ToLowerInvariant(),
                                Population = MapPopulation(GetNamedMatch("pop", line, "population=\"(?<pop>[^\"]+)\"")).ToLowerInvariant(),
                                PopulationValue = GetNamedMatch("pop", line, "population=\"(?<pop>[^\"]+)\""),
                                Type = GetNamedMatch("type", line, "type=\"(?<type>[^\"]+)\"").ToLowerInvariant(),
                                Location = MapLocation(GetNamedMatch("zone", line, "zone=\"(?<zone>[^\"]+)\"")).ToLowerInvariant(),
                                Language = MapLanguage(GetNamedMatch("lang", line, "language=\"(?<lang>[^\"]+)\"")).ToLowerInvariant(),
                                LastUpdate = DateTime.Now
                            }
                            );
                        }
                        else if (regexOffline.IsMatch(line))
                        {
                            // The maintenance page's title line becomes a single record for the
                            // site itself.
                            parsedData.Add(new ServerStatus
                            {
                                Name = "swtor.com",
                                Status = "offline for maintenance",
                                Population = "",
                                Location = "",
                                Language = "english",
                                LastUpdate = DateTime.Now
                            }
                            );
                        }
                    }
                    return parsedData.ToArray();
                };
                ret = await TaskEx.Run(query_func);
            }
            catch (WebException e)
            {
                // The exception message is shown as the status of one site record.
                ret = new ServerStatus[] {
                        new ServerStatus
                        {
                            Name = "swtor.com",
                            Status = e.Message,
                            Population = "",
                            Location = "",
                            Language = "english",
                            LastUpdate = DateTime.Now
                        }
                };
            }

            return ret;
        }

        string MapLanguage(string language)
        {
            // An empty language attribute becomes "english".
            if (language.Length > 0) 
            {
                return language;
            }

            return "english";
        }

        string MapPopulation(string population)
        {
            int result;
            // For example, "5" maps to "full", "7" to "unknown: 7", and an empty string to
            // "couldn't parse: ".
            if (Int32.TryParse(population, out result))
            {
                switch (result)
                {
                    case 1: return "light";
                    case 2: return "standard";
                    case 3: return "heavy";
                    case 4: return "very heavy";
                    case 5: return "full";
                    case 99: return "offline";
                    default: return String.Format("unknown: {0}", population);
                }
            }

            return String.Format("couldn't parse: {0}", population);
        }

        string MapLocation(string location)
        {
            // Compared without regard to case; any other value, including an empty one, maps to
            // "europe".
            switch (location.ToUpperInvariant())
            {
                case "WEST": return "u.s. west";
                case "EAST": return "u.s. east";
            }

            return "europe";
        }

        public async Task LoadServersAsync()
        {
            // Cleared before the await, so bound lists are empty while the query runs.
            this.Zones.Clear();
            this.ZoneItems.Clear();

            this.ServerStatusCollection = await QueryServerStatusAsync();

            if (this.ServerStatusCollection.Length > 0)
            {
                // Cleared again after the await, so entries added by another load that finished
                // while this one waited are not mixed with these.
                this.Zones.Clear();
                this.ZoneItems.Clear();

                foreach (var server in this.ServerStatusCollection)
                {
                    ItemViewModel itemView = new ItemViewModel()
                    {
                        LineOne = String.Format("{0}", server.Name),
                        LineTwo = String.Format("{0} - {1}", server.Status, server.Population),
                        LineThree = server.ToString()
                    };

                    // The first server seen for a location creates its group.
                    if (!this.ZoneItems.ContainsKey(server.Location))
                    {
                        this.ZoneItems.Add(server.Location, new ObservableCollection<ItemViewModel>());
                        this.ZoneItems[server.Location].Add(itemView);
                    }
                    else
                    {
                        this.ZoneItems[server.Location].Add(itemView);
                    }
                }

                // Zones entries carry only the location name in LineOne; ZoneDetailsPage turns a
                // Zones index back into the ZoneItems key through that name.
                foreach (string zoneName in this.ZoneItems.Keys)
                {
                    this.Zones.Add(new ItemViewModel { LineOne = zoneName});
                }
            }
        }

        string GetNamedMatch(string name, string text, string pattern)
        {
            // A group that did not match has an empty Value rather than null, so the callers'
            // ToLowerInvariant calls always get a string.
            return new Regex(pattern).Match(text).Groups[name].Value;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
