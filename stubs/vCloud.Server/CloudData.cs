// Stand-in for the cloud server's store (the server is not in the sources): what vCloud.Server answers from, kept in
// a data folder as plain JSON lists it reads at start and writes back on each change.
using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace vCloud.Server
{
    /// <summary>
    /// The data folder: accounts.json, terminals.json, records.json, chats.json, courses.json, organizations.json, verifycodes.json (the
    /// codes "sent" to a phone or e-mail, by that phone or e-mail), files/ (stored files by id) and upgrade/&lt;platform&gt;/&lt;type&gt;/
    /// (packages named by their version, e.g. 2.1.0.0.exe, a description beside each as 2.1.0.0.txt, its files as installed
    /// in the folder 2.1.0.0/).
    /// </summary>
    public partial class CloudData
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            Converters = { new StringEnumConverter() }
        };

        private readonly string _folder;

        public List<Account> Accounts { get; }
        public List<Terminal> Terminals { get; }
        public List<Record> Records { get; }
        public List<ChatTable> ChatTables { get; }
        public List<Course> Courses { get; }
        public Dictionary<string, string> VerifyCodes { get; }

        public CloudData(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "files"));
            Accounts = Load<List<Account>>("accounts.json");
            Terminals = Load<List<Terminal>>("terminals.json");
            Records = Load<List<Record>>("records.json");
            ChatTables = Load<List<ChatTable>>("chats.json");
            Courses = Load<List<Course>>("courses.json");
            VerifyCodes = Load<Dictionary<string, string>>("verifycodes.json");
        }

        public void SaveAccounts() => Save("accounts.json", Accounts);

        public void SaveChatTables() => Save("chats.json", ChatTables);

        public void SaveVerifyCodes() => Save("verifycodes.json", VerifyCodes);

        public void SaveCourses() => Save("courses.json", Courses);

        /// <summary>
        /// Keeps a file under a new id and gives the id.
        /// </summary>
        public string StoreFile(byte[] data)
        {
            var id = Guid.NewGuid().ToString("N");
            File.WriteAllBytes(FilePath(id), data);
            return id;
        }

        /// <summary>
        /// The file kept under the id, or null.
        /// </summary>
        public byte[] ReadFile(string id)
        {
            var path = FilePath(id);
            return id.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        /// <summary>
        /// The newest package of a platform and program type: its path and version, or null.
        /// </summary>
        public Tuple<string, Version> FindPackage(UpgradePlatform platform, UpgradeType type)
        {
            Tuple<string, Version> newest = null;
            var folder = Path.Combine(_folder, "upgrade", platform.ToString(), type.ToString());
            foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0])
            {
                if (Path.GetExtension(file) != ".txt" && Version.TryParse(Path.GetFileNameWithoutExtension(file), out var version)
                    && (newest == null || version > newest.Item2))
                {
                    newest = Tuple.Create(file, version);
                }
            }
            return newest;
        }

        /// <summary>
        /// The description written beside a package, or an empty one.
        /// </summary>
        public string ReadDescription(UpgradePlatform platform, UpgradeType type, Version version)
        {
            var path = Path.Combine(_folder, "upgrade", platform.ToString(), type.ToString(), version + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        private string FilePath(string id) => Path.Combine(_folder, "files", id);

        private T Load<T>(string name) where T : new()
        {
            var path = Path.Combine(_folder, name);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Settings) ?? new T() : new T();
        }

        private void Save(string name, object value)
        {
            File.WriteAllText(Path.Combine(_folder, name), JsonConvert.SerializeObject(value, Settings));
        }
    }

    /// <summary>
    /// A user. Terminals are the terminals assigned to it (their records are its exam records). UserType Expert
    /// makes it a teacher of courses. Friends are the ids of its friends;
    /// FriendApplies the friend requests made to it and not yet answered.
    /// </summary>
    public class Account
    {
        /// <summary>
        /// Its avatar: the small picture and the token of the full one in the storage.
        /// </summary>
        public byte[] SmallAvatar { get; set; } = new byte[0];
        public string Avatar { get; set; } = string.Empty;
        public string Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string NickName { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public UserPermissions Permission { get; set; } = UserPermissions.Low;
        public List<string> Terminals { get; set; } = new List<string>();
        /// <summary>
        /// The terminals whose live was shared to it (in a chat), which it may open as its own.
        /// </summary>
        public List<string> SharedTerminals { get; set; } = new List<string>();
        public List<string> Features { get; set; } = new List<string>();
        public UserTypes UserType { get; set; } = UserTypes.Normal;
        public List<string> Friends { get; set; } = new List<string>();
        public List<FriendApply> FriendApplies { get; set; } = new List<FriendApply>();
        /// <summary>
        /// The remarks it gave other accounts, by their ids.
        /// </summary>
        public Dictionary<string, string> Remarks { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// The requests to join its groups not yet answered.
        /// </summary>
        public List<FriendApply> GroupApplies { get; set; } = new List<FriendApply>();
        /// <summary>
        /// The chat messages sent to it while it had no connection, until its client has fetched them.
        /// </summary>
        public List<UndeliveredMessage> FailedMessages { get; set; } = new List<UndeliveredMessage>();
    }

    /// <summary>
    /// A friend request: who asked, with which words; GroupId the group asked to join, for a request to join one.
    /// </summary>
    public class FriendApply
    {
        public string Id { get; set; }
        public string SenderId { get; set; }
        public string Message { get; set; } = string.Empty;
        public string GroupId { get; set; } = string.Empty;
    }

    /// <summary>
    /// A chat message as it was sent (Time in UTC).
    /// </summary>
    public class UndeliveredMessage
    {
        public string Id { get; set; }
        public string TableId { get; set; }
        public string SenderId { get; set; }
        public string Content { get; set; }
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// An ultrasound terminal of an organization; AdminId administers it. LiveUrl is the
    /// address its live picture is pushed to (what a viewer plays). Password lets an account assign it to itself by name.
    /// </summary>
    public class Terminal
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string OrganizationId { get; set; } = string.Empty;
        public string OrganizationName { get; set; } = string.Empty;
        public string OrganizationDescription { get; set; } = string.Empty;
        public string AdminId { get; set; } = string.Empty;
        public bool Online { get; set; }
        public bool SupportLive { get; set; }
        public DateTime CreateTime { get; set; }
        public string LiveUrl { get; set; } = string.Empty;
        public string FileToken { get; set; } = string.Empty;
    }

    /// <summary>
    /// An exam record made on a terminal; ExpertId is the account it is assigned to.
    /// </summary>
    public partial class Record
    {
        public string Id { get; set; }
        public DateTime CreateTime { get; set; }
        public string TerminalId { get; set; }
        public string PatientId { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string ExamId { get; set; } = string.Empty;
        public string AccessionNumber { get; set; } = string.Empty;
        public string ExpertId { get; set; } = string.Empty;
        public bool Finished { get; set; }
    }

    /// <summary>
    /// A chat between its members: one to one, or a group (a course's chat, or one of the address book's groups, MasterId its creator).
    /// </summary>
    public class ChatTable
    {
        public string Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string MasterId { get; set; }
        public bool IsGroup { get; set; }
        public List<string> Members { get; set; } = new List<string>();
    }

    /// <summary>
    /// A live course taught by TeacherId (times in UTC, Duration in minutes); Students signed up for it; ChatTableId its
    /// group chat; LiveUrl the address the teacher's picture is pushed to and the students play; LiveMode the live mode
    /// it was started in (its main channel: the desk's or the terminal's); TerminalId the terminal the teacher switched it to.
    /// </summary>
    public class Course
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Information { get; set; } = string.Empty;
        public float Price { get; set; }
        public string TeacherId { get; set; }
        public DateTime StartTime { get; set; }
        public int Duration { get; set; }
        public DateTime Deadline { get; set; }
        public CourseState State { get; set; } = CourseState.NotStarted;
        public ApplyState ApplyState { get; set; } = ApplyState.Passed;
        public string ChatTableId { get; set; } = string.Empty;
        public string Poster { get; set; } = string.Empty;
        public string LiveUrl { get; set; } = string.Empty;
        public ChannelDescription LiveMode { get; set; }
        public string TerminalId { get; set; } = string.Empty;
        public List<string> Students { get; set; } = new List<string>();
        /// <summary>
        /// The students muted in it, and those its teacher made its assistants.
        /// </summary>
        public List<string> NoSpeaking { get; set; } = new List<string>();
        public List<string> Assistants { get; set; } = new List<string>();
    }
}
