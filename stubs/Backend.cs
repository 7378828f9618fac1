// Stand-in for the game's backend: an HTTP server on 127.0.0.1 at a free port that keeps the accounts, their Yuuros,
// items and scores, in memory and in a file of the data folder. Its Login stands in for the sign-in service too: a new account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public class Backend
{
    public class Account
    {
        public long Id { get; set; }
        public string Hash { get; set; }
        public string Name { get; set; }
        public int Credits { get; set; }
        public int Ads { get; set; }
        public double Best { get; set; }
        public int BestRunner { get; set; }
        public Dictionary<int, int> Items { get; set; } = new Dictionary<int, int>();
        public Dictionary<string, double> Totals { get; set; } = new Dictionary<string, double>();
    }

    // Item types: 1 character, 2 room, 3 free stuff (pays its price once), 4 power-up.
    static readonly (int Id, string Type, string Name, string Desc, int Price)[] Catalogue =
    {
        (1, "1", "Junge", "Ich renne für die Views!", 0), (2, "1", "Mädchen", "Mich hält keiner auf!", 0),
        (3, "1", "Chris", "Kamera läuft!", 500), (7, "1", "Bibi", "Schaut mal, was ich kann!", 750),
        (8, "1", "Iblali", "Das wird legendär!", 750), (9, "1", "Rewi", "Los geht's!", 1000), (10, "1", "TC", "Ab ins Abenteuer!", 1000),
        (4, "2", "Jugendzimmer", "", 0), (5, "2", "Badezimmer", "", 300), (6, "2", "Wohnzimmer", "", 600),
        (11, "4", "Air Jordans", "Du springst länger.", 100), (12, "4", "Bio-Zeichen", "Besiegte Gegner bringen viele Views.", 100),
        (13, "4", "Botnetz", "Ab drei Kameras kommen doppelt so viele Viewbots.", 100), (14, "4", "Sofortkamera", "Du startest mit fünf Kameras.", 100),
        (15, "4", "Lederjacke", "Ein Treffer kostet nur die Hälfte der Kameras.", 100), (16, "4", "Plus ein Yuuro", "Alle zehn Millionen Views ein Yuuro.", 100),
        (17, "4", "Recycling", "Jeder Viewbot bringt eine Kamera.", 100),
        (20, "3", "Verbinden", "Verbinde dich mit Twitter.", 0), (21, "3", "Folge den Runnern", "Folge uns auf Twitter.", 50),
        (22, "3", "Folge Bibi", "Folge Bibi auf Twitter.", 50), (23, "3", "Folge Iblali", "Folge Iblali auf Twitter.", 50),
        (24, "3", "Folge TC", "Folge TC auf Twitter.", 50), (25, "3", "Folge Chris", "Folge Chris auf Twitter.", 50),
        (26, "3", "Folge Rewi", "Folge Rewi auf Twitter.", 50), (27, "3", "Folge Oz", "Folge Oz auf Twitter.", 50),
        (29, "3", "Video ansehen", "Schau ein Video und verdiene Yuuros.", 25), (36, "3", "Unsere Apps", "Schau dir unsere Apps an.", 30),
        (98, "3", "Angebote", "Verdiene Yuuros mit Angeboten.", 0)
    };

    static readonly Dictionary<int, int> FollowItemOf = new Dictionary<int, int> { { 3, 25 }, { 7, 22 }, { 8, 23 }, { 9, 26 }, { 10, 24 } };
    static readonly Dictionary<int, string> AchievementEvents = new Dictionary<int, string> { { 1, "jumps" }, { 2, "jumps" }, { 3, "cameras" }, { 4, "views" }, { 5, "enemies" } };
    static readonly string[] GameFields = { "hid", "pid", "crid", "eid", "aid", "vid", "coid", "did", "cid", "timestamp" };
    static readonly string[] Counted = { "views", "yuuros", "enemies", "jumps", "videos", "collabs", "runtime", "cameras" };
    const int AdPrice = 30;

    readonly HttpListener listener = new HttpListener();
    readonly string file;
    readonly Dictionary<long, Account> accounts;

    public string Url { get; }

    public Backend(string dataFolder)
    {
        Directory.CreateDirectory(dataFolder);
        file = Path.Combine(dataFolder, "backend.json");
        accounts = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<long, Account>>(File.ReadAllText(file)) : new Dictionary<long, Account>();
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/api/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            var context = await listener.GetContextAsync();
            Dictionary<string, object> answer;
            try
            {
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    var request = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(reader.ReadToEnd());
                    lock (accounts)
                        answer = Answer(context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last(), request);
                }
            }
            catch (Exception e)
            {
                answer = Error(9, e.Message);
            }
            var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    static string Text(Dictionary<string, JsonElement> request, string key) =>
        !request.TryGetValue(key, out var value) ? string.Empty : value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();

    static double Number(Dictionary<string, JsonElement> request, string key) => double.TryParse(Text(request, key), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0;

    static Dictionary<string, object> Error(int code, string message) =>
        new Dictionary<string, object> { ["result"] = "error", ["errorCode"] = code, ["errorMessage"] = message };

    Dictionary<string, object> Answer(string path, Dictionary<string, JsonElement> request)
    {
        accounts.TryGetValue((long)Number(request, "userid"), out var account);
        if (path != "login" && (account == null || account.Hash != Text(request, "hash_token")))
            return Error(1, "Unbekannter Benutzer");
        Dictionary<string, object> answer;
        switch (path)
        {
            case "login":
                account = new Account { Id = accounts.Count + 1, Hash = Guid.NewGuid().ToString("N"), Credits = 500, Ads = 3 };
                account.Name = "Runner" + account.Id;
                foreach (var free in new[] { 1, 2, 4, 20 })
                    account.Items[free] = 1;
                accounts[account.Id] = account;
                answer = UserData(account);
                break;
            case "verify":
                answer = UserData(account);
                break;
            case "gameactions":
                using (var md5 = MD5.Create())
                {
                    var checksum = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(GameFields.Select(f => Text(request, f))))).Select(b => b.ToString("x2")));
                    if (checksum != Text(request, "chks"))
                        return Error(3, "Prüfsumme falsch");
                }
                for (int i = 0; i < Counted.Length; i++)
                    account.Totals[Counted[i]] = account.Totals.GetValueOrDefault(Counted[i]) + Number(request, GameFields[i + 1]);
                account.Credits += (int)Number(request, "crid");
                foreach (var used in request["iid"].EnumerateArray())
                    account.Items[used.GetInt32()] = Math.Max(0, account.Items.GetValueOrDefault(used.GetInt32()) - 1);
                if (Number(request, "pid") > account.Best)
                {
                    account.Best = Number(request, "pid");
                    account.BestRunner = (int)Number(request, "hid");
                }
                answer = new Dictionary<string, object> { ["new_credits"] = account.Credits };
                break;
            case "redtweet":
                Console.WriteLine("Backend: Lauf getweetet");
                answer = new Dictionary<string, object>();
                break;
            case "unlock":
                var item = Catalogue.FirstOrDefault(i => i.Id.ToString() == Text(request, "itemId"));
                int owned = account.Items.GetValueOrDefault(item.Id);
                if (item.Name == null)
                    return Error(4, "Unbekannter Gegenstand");
                if (owned > 0 && item.Type != "4")
                    return Error(5, "Schon vorhanden");
                if (item.Type != "3" && account.Credits < item.Price)
                    return Error(2, "Nicht genug Yuuros");
                account.Credits += item.Type == "3" ? item.Price : -item.Price;
                account.Items[item.Id] = owned + 1;
                answer = new Dictionary<string, object> { ["item_id"] = item.Id, ["new_credits"] = account.Credits };
                break;
            case "availability":
                if (account.Ads <= 0)
                    return Error(6, "Keine Werbung verfügbar");
                answer = new Dictionary<string, object> { ["ad_id"] = 7, ["ad_question"] = "Magst du Limo?", ["ad_text"] = "Beim Rennen trinke ich #YuuLimo!", ["ad_free_chars"] = 40, ["price"] = AdPrice };
                break;
            case "tweet":
                if (account.Ads <= 0)
                    return Error(6, "Keine Werbung verfügbar");
                Console.WriteLine("Backend: getweetet: " + Text(request, "text"));
                account.Ads--;
                account.Credits += AdPrice;
                answer = new Dictionary<string, object> { ["new_credits"] = account.Credits };
                break;
            case "highscores":
                var world = accounts.Values.Where(a => a.BestRunner > 0).OrderByDescending(a => a.Best).ToList();
                var friends = world.Where(a => a == account).ToList();
                answer = new Dictionary<string, object>
                {
                    ["my_score"] = Score(account, world), ["my_score_friends"] = Score(account, friends),
                    ["scores"] = world.Select(a => Score(a, null)), ["scores_friends"] = friends.Select(a => Score(a, null))
                };
                break;
            default:
                return Error(9, "Unbekannte Anfrage");
        }
        File.WriteAllText(file, JsonSerializer.Serialize(accounts));
        answer["result"] = "ok";
        answer["serial"] = (long)Number(request, "serial");
        return answer;
    }

    static Dictionary<string, object> Score(Account account, List<Account> ranking) =>
        account.BestRunner == 0 ? null : new Dictionary<string, object>
        {
            ["runner"] = account.BestRunner, ["name"] = account.Name, ["points"] = (long)account.Best, ["rank"] = ranking?.IndexOf(account) + 1
        };

    static Dictionary<string, object> UserData(Account account)
    {
        var inventory = new Dictionary<string, object>();
        foreach (var item in Catalogue)
        {
            int amount = account.Items.GetValueOrDefault(item.Id);
            var entry = new Dictionary<string, object>
            {
                ["itemid"] = item.Id, ["type"] = item.Type, ["name"] = item.Name, ["desc"] = item.Desc,
                ["price"] = item.Price, ["available"] = amount > 0 && item.Type != "4" ? 0 : 1, ["amount"] = amount
            };
            if (item.Type == "1")
            {
                bool follows = FollowItemOf.TryGetValue(item.Id, out var follow) && account.Items.ContainsKey(follow);
                entry["followed"] = follows ? "1" : string.Empty;
                if (follow != 0)
                    entry["extra"] = new Dictionary<string, object> { ["promo_link"] = "https://promo.example/" + item.Name.ToLower(), ["twitter_name"] = item.Name.ToLower() };
            }
            inventory[item.Id.ToString()] = entry;
        }
        return new Dictionary<string, object>
        {
            ["uid"] = account.Id, ["hash_token"] = account.Hash, ["credits"] = account.Credits,
            ["user"] = new Dictionary<string, object> { ["screen_name"] = account.Name, ["twitterid"] = 1000 + account.Id },
            ["available_ads"] = account.Ads,
            ["inventory"] = inventory,
            ["achievements"] = AchievementEvents.Select(a => new Dictionary<string, object>
            {
                ["id"] = a.Key,
                ["conditions"] = new[] { new Dictionary<string, object> { ["type"] = a.Value, ["progress"] = account.Totals.GetValueOrDefault(a.Value) } }
            }),
            ["infobox"] = new Dictionary<string, object> { ["id"] = 1, ["android_uri"] = "https://apps.example/yuu-neu", ["image_uri"] = "https://apps.example/yuu-neu.png" }
        };
    }
}
