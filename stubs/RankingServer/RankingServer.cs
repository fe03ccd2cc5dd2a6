// Stand-in for the game's ranking functions server (the cloud functions prodCheckDateChange,
// prodUpdateUserInfo and prodGetRanking that ZalvanoLoginManager calls): a plain HTTP server on
// loopback that keeps, for each day, the users it is sent and answers that day's ranking sorted
// by score. Setting GAME_RANKING_PORT (default 5005); the game's functions host is pointed at it
// with the engine's GAME_HOST_MAP setting, e.g. functions.example=127.0.0.1:5005.
//   GET  /prodCheckDateChange?userId=U  -> {"isChange":bool,"timestamp":"<unix seconds>"}
//        isChange: U checked before, on an earlier day.
//   POST /prodUpdateUserInfo  body {"userId","name","flagId","power","score","cheater","playerId","violet","lv"}
//        -> the user as kept in today's ranking.
//   GET  /prodGetRanking?userId=U&order=desc|asc&dayOffset=N
//        -> {"rankGroup":"<n>","list":[users of U's group of that day, by score]}, or {"block":"U"}
//        for a user reported as a cheater. A group holds 50 users, in the order they first came that day.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

public class RankingServer : IDisposable
{
    public const int GroupSize = 50;

    public class User
    {
        public string userId;
        public string name;
        public string flagId;
        public int power;
        public int score;
        public bool cheater;
        public string playerId;
        public int violet;
        public int lv;
    }

    private readonly HttpListener listener = new HttpListener();
    private readonly object sync = new object();
    /// <summary>Each day's users (days since 1970-01-01 UTC), in the order they first came that day.</summary>
    private readonly Dictionary<long, List<User>> days = new Dictionary<long, List<User>>();
    private readonly Dictionary<string, long> lastCheckDay = new Dictionary<string, long>();

    /// <summary>The server's clock (UTC); tests move it to another day.</summary>
    public Func<DateTime> Clock = () => DateTime.UtcNow;

    public int Port { get; private set; }

    /// <summary>host:port to map the functions host to in GAME_HOST_MAP.</summary>
    public string Address { get { return "127.0.0.1:" + Port; } }

    /// <summary>The port the GAME_RANKING_PORT setting names (default 5005).</summary>
    public static int PortSetting
    {
        get
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable("GAME_RANKING_PORT"), out port) ? port : 5005;
        }
    }

    /// <summary>Starts a server on loopback at the given port (by default the GAME_RANKING_PORT setting).</summary>
    public static RankingServer Start(int port = 0)
    {
        RankingServer server = new RankingServer { Port = port > 0 ? port : PortSetting };
        server.listener.Prefixes.Add("http://127.0.0.1:" + server.Port + "/");
        server.listener.Start();
        Task.Run(server.Serve);
        return server;
    }

    public void Stop()
    {
        if (listener.IsListening)
        {
            listener.Stop();
        }
        listener.Close();
    }

    public void Dispose()
    {
        Stop();
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }
            Handle(context);
        }
    }

    private void Handle(HttpListenerContext context)
    {
        int status = 200;
        string answer;
        try
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string function = context.Request.Url.Segments.Last().Trim('/');
            var query = context.Request.QueryString;
            lock (sync)
            {
                switch (function)
                {
                    case "prodCheckDateChange":
                        answer = CheckDateChange(query["userId"]);
                        break;
                    case "prodUpdateUserInfo":
                        answer = UpdateUserInfo(JsonConvert.DeserializeObject<User>(body));
                        break;
                    case "prodGetRanking":
                        answer = GetRanking(query["userId"], query["order"] == "asc", int.Parse(query["dayOffset"] ?? "0"));
                        break;
                    default:
                        status = 404;
                        answer = "{\"error\":\"no function " + function + "\"}";
                        break;
                }
            }
        }
        catch (Exception e) when (e is JsonException || e is FormatException || e is ArgumentException)
        {
            status = 400;
            answer = JsonConvert.SerializeObject(new { error = e.Message });
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private long Today
    {
        get { return (long)(Clock() - DateTime.UnixEpoch).TotalDays; }
    }

    private string CheckDateChange(string userId)
    {
        if (string.IsNullOrEmpty(userId))
        {
            throw new ArgumentException("userId is missing");
        }
        long today = Today;
        long last;
        bool isChange = lastCheckDay.TryGetValue(userId, out last) && last < today;
        lastCheckDay[userId] = today;
        long timestamp = (long)(Clock() - DateTime.UnixEpoch).TotalSeconds;
        return JsonConvert.SerializeObject(new { isChange = isChange, timestamp = timestamp.ToString() });
    }

    private string UpdateUserInfo(User user)
    {
        if (user == null || string.IsNullOrEmpty(user.userId))
        {
            throw new ArgumentException("userId is missing");
        }
        List<User> users;
        if (!days.TryGetValue(Today, out users))
        {
            users = new List<User>();
            days[Today] = users;
        }
        int index = users.FindIndex(x => x.userId == user.userId);
        if (index >= 0)
        {
            users[index] = user;
        }
        else
        {
            users.Add(user);
        }
        return JsonConvert.SerializeObject(user);
    }

    private string GetRanking(string userId, bool ascending, int dayOffset)
    {
        List<User> users;
        if (!days.TryGetValue(Today - dayOffset, out users))
        {
            users = new List<User>();
        }
        User self = users.Find(x => x.userId == userId);
        if (self != null && self.cheater)
        {
            return JsonConvert.SerializeObject(new { block = userId });
        }
        List<User> fair = users.FindAll(x => !x.cheater);
        int group = self == null ? 0 : fair.IndexOf(self) / GroupSize;
        List<User> members = fair.Skip(group * GroupSize).Take(GroupSize).ToList();
        List<User> list = ascending ? members.OrderBy(x => x.score).ToList() : members.OrderByDescending(x => x.score).ToList();
        return JsonConvert.SerializeObject(new { rankGroup = (group + 1).ToString(), list = list });
    }
}
