// Stand-in for the Firebase app plug-in (Firebase, Firebase.Unity.Editor): the default app with its
// options, and the dependency check: the services count as missing until FixDependenciesAsync has
// fixed them (during the next frame).
using System.Threading.Tasks;
using StandIns;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public class AppOptions
    {
        public string DatabaseUrl { get; set; }
    }

    public class FirebaseApp
    {
        private static FirebaseApp defaultInstance;
        private static bool dependenciesFixed;

        public AppOptions Options { get; private set; }

        public static FirebaseApp DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FirebaseApp { Options = new AppOptions() };
                }
                return defaultInstance;
            }
        }

        public static DependencyStatus CheckDependencies()
        {
            return dependenciesFixed ? DependencyStatus.Available : DependencyStatus.UnavailableOther;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return PlugInFrames.NextFrameTask(() =>
            {
                dependenciesFixed = true;
                return CheckDependencies();
            });
        }

        internal static void Reset()
        {
            defaultInstance = null;
            dependenciesFixed = false;
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        /// <summary>Names the database that FirebaseDatabase.DefaultInstance opens for the app.</summary>
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
        {
            app.Options.DatabaseUrl = databaseUrl;
        }
    }
}
