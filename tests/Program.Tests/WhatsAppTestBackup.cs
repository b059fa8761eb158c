using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Program.Tests
{
    /// <summary>
    /// A small Android WhatsApp backup in a temporary folder: message database (its connection
    /// stays open until Dispose), contacts database, account file, avatars and media files.
    /// </summary>
    internal sealed class WhatsAppTestBackup : IDisposable
    {
        public const string Own = "15550000001@s.whatsapp.net";
        public const string Alice = "15550000002@s.whatsapp.net";
        public const string Bob = "15550000003@s.whatsapp.net";
        public const string Carol = "15550000004@s.whatsapp.net";
        public const string Group = "120363000000000001@g.us";

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "wa-" + Guid.NewGuid().ToString("N"));
        public readonly SQLiteConnection Db;

        public WhatsAppTestBackup(bool wal = false)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "databases"));
            Db = Open(Path.Combine(Folder, "databases", "msgstore.db"));
            if (wal)
            {
                Exec(Db, "PRAGMA journal_mode=WAL");
            }
        }

        /// <summary>
        /// The tables of the newer schema, with jids 1 to 5 for the accounts above.
        /// </summary>
        public WhatsAppTestBackup NewSchema()
        {
            Exec(Db, "CREATE TABLE jid (_id INTEGER PRIMARY KEY, user TEXT, server TEXT, raw_string TEXT)",
                "CREATE TABLE chat (_id INTEGER PRIMARY KEY, jid_row_id INTEGER, subject TEXT, archived INTEGER, created_timestamp INTEGER, sort_timestamp INTEGER)",
                "CREATE TABLE message (_id INTEGER PRIMARY KEY, chat_row_id INTEGER, from_me INTEGER, key_id TEXT, sender_jid_row_id INTEGER, status INTEGER, timestamp INTEGER, received_timestamp INTEGER, receipt_server_timestamp INTEGER, message_type INTEGER, text_data TEXT, recipient_count INTEGER, origin INTEGER)",
                "CREATE TABLE message_link (_id INTEGER PRIMARY KEY, message_row_id INTEGER)",
                "CREATE TABLE message_text (message_row_id INTEGER, description TEXT, page_title TEXT)",
                "CREATE TABLE message_thumbnail (message_row_id INTEGER, thumbnail BLOB)",
                "CREATE TABLE message_media (message_row_id INTEGER, file_path TEXT, file_size INTEGER, mime_type TEXT, media_name TEXT, file_hash TEXT, media_caption TEXT, message_url TEXT)",
                "CREATE TABLE message_location (message_row_id INTEGER, latitude REAL, longitude REAL)",
                "CREATE TABLE message_vcard (_id INTEGER PRIMARY KEY, message_row_id INTEGER, vcard TEXT)",
                "CREATE TABLE message_poll_option (_id INTEGER PRIMARY KEY, message_row_id INTEGER, option_name TEXT)",
                "CREATE TABLE group_participant_user (_id INTEGER PRIMARY KEY, group_jid_row_id INTEGER, user_jid_row_id INTEGER, rank INTEGER)",
                "CREATE TABLE call_log (_id INTEGER PRIMARY KEY, jid_row_id INTEGER, from_me INTEGER, call_id TEXT, timestamp INTEGER, video_call INTEGER, duration INTEGER, call_result INTEGER, bytes_transferred INTEGER)");
            Jids();
            return this;
        }

        public void Jids()
        {
            string[] jids = { Own, Alice, Bob, Carol, Group };
            for (int i = 0; i < jids.Length; i++)
            {
                Row("jid", new { _id = i + 1, user = jids[i].Split('@')[0], server = jids[i].Split('@')[1], raw_string = jids[i] });
            }
        }

        /// <summary>
        /// A message of the newer table at minute <paramref name="id"/> of 2023-03-01.
        /// </summary>
        public void Message(int id, int chat, bool fromMe, int type, string text, int sender = 0)
        {
            Row("message", new { _id = id, chat_row_id = chat, from_me = fromMe ? 1 : 0, key_id = "K" + id, sender_jid_row_id = sender, status = 13, timestamp = Time(id), received_timestamp = Time(id), receipt_server_timestamp = -1, message_type = type, text_data = text, origin = 0 });
        }

        public static long Time(int minute)
        {
            return new DateTimeOffset(2023, 3, 1, 0, minute, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
        }

        public void Row(string table, object row)
        {
            Insert(Db, table, row);
        }

        public void Contacts(params (string Jid, string Name)[] contacts)
        {
            using (var wa = Open(Path.Combine(Folder, "databases", "wa.db")))
            {
                Exec(wa, "CREATE TABLE wa_contacts (_id INTEGER PRIMARY KEY, jid TEXT, display_name TEXT)");
                foreach (var contact in contacts)
                {
                    Insert(wa, "wa_contacts", new { jid = contact.Jid, display_name = contact.Name });
                }
            }
        }

        public void Account()
        {
            File(Path.Combine("shared_prefs", "com.whatsapp_preferences_light.xml"), System.Text.Encoding.UTF8.GetBytes(
                "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n<map>\n    <string name=\"registration_jid\">" + Own.Split('@')[0] + "</string>\n</map>\n"));
        }

        public void Avatar(string jid, int width, int height)
        {
            using (var image = new Image<Rgba32>(width, height))
            using (var stream = new MemoryStream())
            {
                image.SaveAsPng(stream);
                File(Path.Combine("files", "Avatars", jid + ".j"), stream.ToArray());
            }
        }

        public string File(string relativePath, byte[] data)
        {
            string path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, data);
            return path;
        }

        public void Exec(params string[] sql)
        {
            Exec(Db, sql);
        }

        public void Dispose()
        {
            Db.Dispose();
            Directory.Delete(Folder, true);
        }

        static SQLiteConnection Open(string path)
        {
            var connection = new SQLiteConnection("Data Source=" + path);
            connection.Open();
            return connection;
        }

        static void Exec(SQLiteConnection connection, params string[] sql)
        {
            foreach (string statement in sql)
            {
                using (var command = new SQLiteCommand(statement, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        static void Insert(SQLiteConnection connection, string table, object row)
        {
            var properties = row.GetType().GetProperties();
            using (var command = new SQLiteCommand("INSERT INTO " + table + " (" + string.Join(", ", properties.Select(p => p.Name)) + ") VALUES (" + string.Join(", ", properties.Select(p => "@" + p.Name)) + ")", connection))
            {
                foreach (var property in properties)
                {
                    command.Parameters.AddWithValue("@" + property.Name, property.GetValue(row) ?? DBNull.Value);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
