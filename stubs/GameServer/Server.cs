// Stand-in for the app's back end (game API), its OSS resource bucket with signed upload, and the body segmentation service: an HttpListener on 127.0.0.1 whose state is kept in memory, seeded from GameServerData.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace GameServer
{
    /// <summary>A catalogue entry, in the JSON shape of GameConfigInfo.ProductInfo.</summary>
    public class Product
    {
        public uint ID; public int ProductType; public string Title = "", Intro = "", URL = "";
        public int FileType; public string PreviewTex = ""; public bool ShowInList; public string Sign = "", URLSign = "";
        public int Vip; public string FileName = "", FileName2 = ""; public int Width, Height, Del;
    }

    /// <summary>The catalogue as /gameres answers it (GameConfigInfo: Product array, UrlInfo keyed "0".."10").</summary>
    public class Catalogue
    {
        public List<Product> Product = new List<Product>();
        public Dictionary<string, string> UrlInfo = new Dictionary<string, string>();
    }

    /// <summary>An account. FindUser hands tests a copy.</summary>
    public class Account
    {
        public int ID; public string User = "", Password = "", DeviceId = "";
        public string Quest1 = "", Answer1 = "", Quest2 = "", Answer2 = "";
        public int Coin, VipLvl, VipTime; // VipTime: Unix seconds the VIP lasts until (the scripts' IsVip); VipLvl > 0: super VIP
        public List<uint> Collect = new List<uint>(), Custom = new List<uint>();
        public Account Copy() { var u = (Account)MemberwiseClone(); u.Collect = new List<uint>(Collect); u.Custom = new List<uint>(Custom); return u; }
    }

    /// <summary>An answer with an HTTP status other than 200.</summary>
    record Reply(int Status, object Body);

    public class Server : IDisposable
    {
        static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly bool Verbose = Environment.GetEnvironmentVariable("STANDIN_VERBOSE") == "1";
        // Points each ActionUsePt.EType costs (none, vipRes, greenPic3d, greenVideo, bdPic, bd3d, changeVipMonth, changeVipYear, share).
        static readonly int[] Cost = { 0, 10, 10, 10, 5, 0, 1000, 10000, 0 };

        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly string resDir;
        readonly byte[] signKey = RandomNumberGenerator.GetBytes(32);
        readonly Catalogue cat;
        readonly List<Account> users = new List<Account>();
        readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();
        readonly Dictionary<string, (int days, int vipLvl, int points)> vipCodes = new Dictionary<string, (int, int, int)>();
        readonly Dictionary<uint, int> scans = new Dictionary<uint, int>();
        readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly Dictionary<string, Func<Dictionary<string, string>, object>> api;
        int nextUserId = 10001, uploadCount, appVersion = 1, bodySegDelay;
        string appUrl = "https://www.example.com/download";

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port;

        /// <summary>Starts serving on 127.0.0.1 (port 0: a free port). dataDir defaults to AppContext.BaseDirectory + "GameServerData".</summary>
        public static Server Start(int port = 0, string dataDir = null)
        {
            dataDir ??= Path.Combine(AppContext.BaseDirectory, "GameServerData");
            for (int attempt = 0; ; attempt++)
            {
                try { return new Server(port != 0 ? port : FreePort(), dataDir); }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { }
            }
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        Server(int port, string dataDir)
        {
            Port = port;
            resDir = Path.GetFullPath(Path.Combine(dataDir, "res")) + Path.DirectorySeparatorChar;
            cat = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(Path.Combine(dataDir, "catalogue.json")), Opts);
            string usersFile = Path.Combine(dataDir, "users.json");
            if (File.Exists(usersFile))
                foreach (var u in JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(usersFile), Opts)) { u.ID = nextUserId++; users.Add(u); }
            api = new Dictionary<string, Func<Dictionary<string, string>, object>>
            {
                ["/reqcode"] = ReqCode, ["/login"] = Login, ["/verify"] = Verify,
                ["/users/register"] = Register, ["/users/forgetpwd"] = ForgetPwd,
                ["/users/commitanswer"] = CommitAnswer, ["/users/changepwd"] = ChangePwd,
                ["/collect"] = f => EditList(f, false), ["/custom"] = f => EditList(f, true),
                ["/addscan"] = f => Scan(f, 1), ["/getscan"] = f => Scan(f, 0),
                ["/usept"] = UsePt, ["/verifycode"] = VerifyCode, ["/iosiap"] = f => Err("支付未完成"),
                ["/checkupdate"] = f => new { iosVersion = appVersion, androidVersion = appVersion, iosUrl = appUrl, androidUrl = appUrl },
                ["/osssign"] = OssSign, ["/product"] = AddProduct, ["/gameres"] = f => cat,
                ["/oauth/2.0/token"] = Token, ["/rest/2.0/image-classify/v1/body_seg"] = BodySeg,
            };
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Task.Run(Loop);
        }

        // ---- calls for the player and tests ----

        /// <summary>The last SMS code /reqcode issued to that phone, or null.</summary>
        public string LastCode(string phone) { lock (gate) return smsCodes.TryGetValue(phone, out var c) ? c : null; }

        /// <summary>Makes a redeem code valid once for /verifycode: it extends VIP by days, raises VipLvl to vipLvl (1 = super VIP) and adds points.</summary>
        public void RegisterVipCode(string code, int days = 30, int vipLvl = 0, int points = 0) { lock (gate) vipCodes[code] = (days, vipLvl, points); }

        public void GrantPoints(string phone, int points) { lock (gate) Must(phone).Coin += points; }

        /// <summary>VIP as the scripts read it: VipTime extended by days (IsVip), VipLvl raised to vipLvl (> 0 is IsSuperVip).</summary>
        public void GrantVip(string phone, int vipLvl = 0, int days = 30) { lock (gate) AddVip(Must(phone), days, vipLvl); }

        /// <summary>What /checkupdate answers for both platforms (the scripts' own version is 1).</summary>
        public void SetAppVersion(int version, string url) { lock (gate) { appVersion = version; appUrl = url; } }

        /// <summary>A copy of the account of that phone, or null.</summary>
        /// <summary>The next body segmentation's answer leaves that many milliseconds late (answers out of order, as a network can give them).</summary>
        public void DelayNextBodySeg(int ms) { lock (gate) bodySegDelay = ms; }

        public Account FindUser(string phone) { lock (gate) return ByPhone(phone)?.Copy(); }

        /// <summary>The bytes PUT to an upload's server file name, or null.</summary>
        public byte[] Uploaded(string fileName) { lock (gate) return uploads.TryGetValue(fileName, out var b) ? b : null; }

        public void Dispose() { try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { } }

        Account Must(string phone) => ByPhone(phone) ?? throw new InvalidOperationException("no account " + phone);

        // ---- HTTP ----

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var res = ctx.Response;
            try
            {
                string path = WebUtility.UrlDecode(req.Url.AbsolutePath);
                var form = Parse(req.Url.Query.TrimStart('?'));
                if (req.HttpMethod == "POST" && !(req.ContentType ?? "").StartsWith("multipart/"))
                    using (var r = new StreamReader(req.InputStream, Encoding.UTF8))
                        foreach (var kv in Parse(r.ReadToEnd())) form[kv.Key] = kv.Value;
                if (Verbose) Console.WriteLine("[GameServer] {0} {1} {2}", req.HttpMethod, path, string.Join("&", form.Select(kv => kv.Key + "=" + (kv.Value.Length > 40 ? kv.Value.Substring(0, 40) + "…" : kv.Value))));
                int status = 200;
                byte[] body;
                string type = "application/json; charset=utf-8";
                if (req.HttpMethod == "PUT")
                {
                    var ms = new MemoryStream();
                    req.InputStream.CopyTo(ms);
                    lock (gate) status = Put(path.TrimStart('/'), form, ms.ToArray());
                    // A failed signature check answers 403 with just the word as plain text, while
                    // OSS sends an XML error document.
                    body = Encoding.UTF8.GetBytes(status == 200 ? "" : "SignatureDoesNotMatch");
                }
                else if (api.TryGetValue(path, out var handler))
                {
                    object answer;
                    int delay = 0;
                    lock (gate) { answer = handler(form); if (path.EndsWith("/body_seg")) (delay, bodySegDelay) = (bodySegDelay, 0); }
                    Thread.Sleep(delay);
                    if (answer is Reply r) { status = r.Status; answer = r.Body; }
                    body = JsonSerializer.SerializeToUtf8Bytes(answer, answer.GetType(), Opts);
                }
                else
                {
                    type = "application/octet-stream";
                    body = Bucket(path.TrimStart('/'));
                    // A missing object answers 404 with just the word as plain text, while OSS
                    // sends an XML error document whose Code is NoSuchKey.
                    if (body == null) { status = 404; body = Encoding.UTF8.GetBytes("NoSuchKey"); }
                }
                res.StatusCode = status;
                res.ContentType = type;
                res.ContentLength64 = body.Length;
                res.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine("[GameServer] " + e);
                try { res.StatusCode = 500; } catch (Exception) { }
            }
            finally { try { res.Close(); } catch (Exception) { } }
        }

        static Dictionary<string, string> Parse(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (var part in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = part.IndexOf('=');
                d[WebUtility.UrlDecode(i < 0 ? part : part.Substring(0, i))] = i < 0 ? "" : WebUtility.UrlDecode(part.Substring(i + 1));
            }
            return d;
        }

        /// <summary>Resource bucket: an uploaded file, else a file of data/res.</summary>
        byte[] Bucket(string name)
        {
            lock (gate) if (uploads.TryGetValue(name, out var b)) return b;
            string full = Path.GetFullPath(Path.Combine(resDir, name));
            return full.StartsWith(resDir, StringComparison.Ordinal) && File.Exists(full) ? File.ReadAllBytes(full) : null;
        }

        // ---- game API ----

        static string F(Dictionary<string, string> f, string key) => f.TryGetValue(key, out var v) ? v : "";
        static int Int(Dictionary<string, string> f, string key) => int.TryParse(F(f, key), out int v) ? v : 0;
        static object Err(string text) => new { error = text };
        static object Env(string action, bool ok, string data) => new { action, code = ok ? "0" : "1", data };
        static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Account ByPhone(string phone) => users.FirstOrDefault(u => u.User == phone);
        Account ById(Dictionary<string, string> f) => users.FirstOrDefault(u => u.ID.ToString() == F(f, "uid"));

        static object Data(Account u) => new
        {
            u.ID, u.User, u.VipLvl, u.Coin, Custom = string.Join("|", u.Custom), Collect = string.Join("|", u.Collect),
            u.VipTime, PushTime = 0, CurDayPushTime = 0,
        };
        static object Check(Account u) => new { userData = Data(u) };

        Account NewUser(string phone, string pwd)
        {
            var u = new Account { ID = nextUserId++, User = phone, Password = pwd };
            users.Add(u);
            return u;
        }

        static void AddVip(Account u, int days, int vipLvl)
        {
            u.VipTime = Math.Max(u.VipTime, Now) + days * 86400;
            u.VipLvl = Math.Max(u.VipLvl, vipLvl);
        }

        object ReqCode(Dictionary<string, string> f)
        {
            string phone = F(f, "user").Trim();
            if (!Regex.IsMatch(phone, @"^1[34578]\d{9}$")) return Err("手机号码格式不正确");
            string code = Random.Shared.Next(10000).ToString("D4");
            smsCodes[phone] = code;
            Console.WriteLine("[GameServer] 短信验证码 {0}: {1}", phone, code);
            return new { };
        }

        /// <summary>code: the last SMS code or the password; auto=1: the device of the last login. A new phone with a valid code gets an account.</summary>
        object Login(Dictionary<string, string> f)
        {
            string phone = F(f, "user"), code = F(f, "code"), device = F(f, "deviceId");
            var u = ByPhone(phone);
            bool auto = F(f, "auto") == "1";
            bool ok = auto ? u != null && u.DeviceId != "" && u.DeviceId == device
                : (smsCodes.TryGetValue(phone, out var sms) && sms == code) || (u != null && u.Password != "" && u.Password == code);
            if (!ok) return Err(auto ? "登录已失效，请重新登录" : "验证码错误");
            u ??= NewUser(phone, "");
            u.DeviceId = device;
            return new { userData = Data(u), rewardCoin = 0 };
        }

        object Verify(Dictionary<string, string> f)
        {
            var u = ById(f);
            if (u == null) return Err("用户不存在");
            return u.DeviceId != F(f, "deviceId") ? Err("您的账号已在其他设备登录") : Check(u);
        }

        object Register(Dictionary<string, string> f)
        {
            const string A = "/users/register";
            string phone = F(f, "user").Trim();
            if (phone == "") return Env(A, false, "请输入手机号");
            if (ByPhone(phone) != null) return Env(A, false, "该手机号已注册");
            if (F(f, "pwd").Length < 6) return Env(A, false, "密码长度不能少于6位");
            var u = NewUser(phone, F(f, "pwd"));
            u.Quest1 = F(f, "quest1"); u.Answer1 = F(f, "answer1"); u.Quest2 = F(f, "quest2"); u.Answer2 = F(f, "answer2");
            return Env(A, true, phone + "|" + u.ID);
        }

        object ForgetPwd(Dictionary<string, string> f)
        {
            var u = ByPhone(F(f, "user"));
            return u == null ? Env("/users/forgetpwd", false, "用户不存在") : Env("/users/forgetpwd", true, u.Quest1 + "|" + u.Quest2);
        }

        object CommitAnswer(Dictionary<string, string> f)
        {
            var u = ByPhone(F(f, "user"));
            if (u == null) return Env("/users/commitanswer", false, "用户不存在");
            bool ok = u.Answer1 == F(f, "answer1") && u.Answer2 == F(f, "answer2");
            return Env("/users/commitanswer", ok, ok ? u.User : "答案错误");
        }

        object ChangePwd(Dictionary<string, string> f)
        {
            var u = ByPhone(F(f, "user"));
            if (u == null) return Env("/users/changepwd", false, "用户不存在");
            if (F(f, "pwd").Length < 6) return Env("/users/changepwd", false, "密码长度不能少于6位");
            u.Password = F(f, "pwd");
            return Env("/users/changepwd", true, u.User);
        }

        /// <summary>/collect and /custom: adds (add=true) or removes the product in the favourites or the custom list.</summary>
        object EditList(Dictionary<string, string> f, bool custom)
        {
            var u = ById(f);
            if (u == null) return Err("请先登录");
            if (!uint.TryParse(F(f, "productId"), out uint id) || cat.Product.All(p => p.ID != id)) return Err("作品不存在");
            var list = custom ? u.Custom : u.Collect;
            list.Remove(id);
            if (F(f, "add") == "true") list.Add(id);
            return Check(u);
        }

        object Scan(Dictionary<string, string> f, int add)
        {
            uint.TryParse(F(f, "productID"), out uint id);
            scans.TryGetValue(id, out int n);
            scans[id] = n += add;
            return new { count = n };
        }

        /// <summary>A VIP pays nothing; others pay the type's points.</summary>
        object UsePt(Dictionary<string, string> f)
        {
            var u = ById(f);
            if (u == null) return Err("请先登录");
            int t = Int(f, "useType");
            if (t < 0 || t >= Cost.Length) return Err("未知的操作类型");
            if (u.VipTime <= Now && u.VipLvl <= 0)
            {
                if (u.Coin < Cost[t]) return Err("积分不足");
                u.Coin -= Cost[t];
            }
            return Check(u);
        }

        object VerifyCode(Dictionary<string, string> f)
        {
            var u = ById(f);
            if (u == null) return Err("请先登录");
            if (!vipCodes.Remove(F(f, "code"), out var g)) return Err("兑换码无效");
            AddVip(u, g.days, g.vipLvl);
            u.Coin += g.points;
            return Check(u);
        }

        // ---- bucket upload ----

        string Signature(string name, long expires) =>
            Convert.ToHexString(HMACSHA256.HashData(signKey, Encoding.UTF8.GetBytes(name + "\n" + expires)));

        /// <summary>
        /// Real OSS signed URLs carry the caller's access key id and a Base64 HMAC-SHA1 signature
        /// that is checked against that key's secret. Here the name and expiry are signed with
        /// HMAC-SHA256 under a key drawn when the server starts, so issued URLs stop working after
        /// a restart.
        /// </summary>
        object OssSign(Dictionary<string, string> f)
        {
            string file = Regex.Replace(Path.GetFileName(F(f, "fileName")), @"[^A-Za-z0-9._-]", "_");
            if (file == "") return Err("文件名不能为空");
            string name = "upload" + ++uploadCount + "_" + file;
            long expires = Now + 3600;
            return new { signUrl = $"{BaseUrl}/{name}?Expires={expires}&OSSAccessKeyId=standin&Signature={Signature(name, expires)}", serverFileName = name };
        }

        int Put(string name, Dictionary<string, string> query, byte[] bytes)
        {
            long.TryParse(F(query, "Expires"), out long expires);
            if (expires < Now || F(query, "Signature") != Signature(name, expires)) return 403;
            uploads[name] = bytes;
            return 200;
        }

        /// <summary>Adds an uploaded product to the catalogue and its id to the user's custom list.</summary>
        object AddProduct(Dictionary<string, string> f)
        {
            var u = ById(f);
            if (u == null) return Err("请先登录");
            string file = F(f, "FileName");
            if (!uploads.ContainsKey(file)) return Err("文件未上传");
            var p = new Product
            {
                ID = cat.Product.Max(x => x.ID) + 1, ProductType = Int(f, "ProductType"), Title = F(f, "Title"), Intro = F(f, "Intro"),
                FileType = Int(f, "FileType"), PreviewTex = F(f, "PreviewTex"), ShowInList = F(f, "ShowInList") == "1",
                Vip = Int(f, "Vip"), FileName = file, FileName2 = file, Width = Int(f, "Width"), Height = Int(f, "Height"),
            };
            cat.Product.Add(p);
            u.Custom.Add(p.ID);
            return new { custom = string.Join("|", u.Custom) };
        }

        // ---- body segmentation ----

        object Token(Dictionary<string, string> f)
        {
            // The real token endpoint also needs a matching client_secret. Here any non-empty
            // client_id is accepted, and no secret is checked.
            if (F(f, "grant_type") != "client_credentials" || F(f, "client_id") == "")
                return new Reply(401, new { error = "invalid_client", error_description = "unknown client id" });
            string token = "24." + Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            // Tokens stay valid for the life of the process and never expire, even though
            // expires_in is sent.
            tokens.Add(token);
            return new { access_token = token, expires_in = 2592000 };
        }

        /// <summary>No model: pixels that differ from the top-left corner's colour count as the person.</summary>
        object BodySeg(Dictionary<string, string> f)
        {
            if (!tokens.Contains(F(f, "access_token"))) return new { error_code = 110, error_msg = "Access token invalid or no longer valid" };
            Image<Rgba32> img;
            try { img = Image.Load<Rgba32>(Convert.FromBase64String(F(f, "image"))); }
            catch (Exception) { return new { error_code = 216201, error_msg = "image format error" }; }
            using (img)
            using (var fg = new Image<Rgba32>(img.Width, img.Height))
            using (var mask = new Image<L8>(img.Width, img.Height))
            {
                var bg = img[0, 0];
                int n = 0;
                for (int y = 0; y < img.Height; y++)
                    for (int x = 0; x < img.Width; x++)
                    {
                        var c = img[x, y];
                        if (Math.Abs(c.R - bg.R) + Math.Abs(c.G - bg.G) + Math.Abs(c.B - bg.B) <= 96) continue;
                        fg[x, y] = c;
                        mask[x, y] = new L8(255);
                        n++;
                    }
                // person_num is only ever 0 or 1 here, while the real service counts the people it
                // finds.
                return new { log_id = Random.Shared.NextInt64(1, long.MaxValue), person_num = n > 0 ? 1 : 0, foreground = Png(fg), labelmap = Png(mask) };
            }
        }

        static string Png(Image image)
        {
            var ms = new MemoryStream();
            image.SaveAsPng(ms);
            return Convert.ToBase64String(ms.ToArray());
        }
    }

    static class Program
    {
        /// <summary>`dotnet run --project stubs/GameServer -- [port]`: serves until the process ends.</summary>
        static void Main(string[] args)
        {
            var server = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine("GameServer " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
