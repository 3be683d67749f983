/*
 * Exposes host details and document state to scripts. Members marked Declared with Foreign set are
 * the kind Engine.AddGlobal turns into script variables bound to the instance. Navigator builds
 * its strings from software settings, the build version and the runtime. Document mirrors a
 * Movie's title and file name, and raises OnNewLocation when location changes.
 */
using System;
using ZalneMex;
using DalraNia.Scripting;
using DalraNia.Scripting.Objects;
using DalraNia.Animation;

namespace DalraNia.Scripting.CustomObjects
{
    class Navigator
    {
        [Declared(Foreign = true)]
        public string userAgent
        {
            // The string is built as the fixed prefix, then the software name and
            // Major.Minor.Build, then the OS version and CLR version, each separated by
            // semicolons.
            get { return "Drarevex (" + SoftwareSettings.SoftwareName + " " + Tools.Version.Major + "." + Tools.Version.Minor + "." + Tools.Version.Build + ";" + Environment.OSVersion.ToString() + "; .NET CLR " + Environment.Version.ToString() + ";)"; }
        }

        [Declared(Foreign = true)]
        public string appName
        {
            get { return SoftwareSettings.FullSoftwareName; }
        }

        [Declared(Foreign = true)]
        public string appVersion
        {
            get { return Tools.Version.Major + "." + Tools.Version.Minor + "." + Tools.Version.Build; }
        }
    }

    class Document
    {
        public event VObjectString OnNewLocation;

        public Movie Movie
        {
            get { return MyMovie; }
            // The fields are set directly rather than through location, so assigning a Movie never
            // raises OnNewLocation. A null Movie clears both title and location.
            set { MyMovie = value; if (MyMovie == null) { MyTitle = null; MyLocation = null; return; } MyTitle = MyMovie.Title; MyLocation = MyMovie.Filename; }
        }

        Movie MyMovie = null;

        [Declared(Foreign = true)]
        public string title
        {
            get { if (MyTitle == null) return null; return MyTitle; }
            set { MyTitle = value; }
        }
        string MyTitle = null;

        [Declared(Foreign = true)]
        public object body { get { return null; } }

        [Declared(Foreign = true)]
        public string location
        {
            get { return MyLocation; }
            // Assigning the current value returns early, so OnNewLocation fires only on a real
            // change and carries the new value.
            set { if (value == MyLocation) return; MyLocation = value; if (OnNewLocation != null) OnNewLocation(this, MyLocation); }
        }
        string MyLocation = null;
    }
}
