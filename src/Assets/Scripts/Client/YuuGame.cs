/*
 * Records the statistics of one run and moves them between the game, a binary file under the
 * persistent data folder and the server. SendToServer and TweetThis post the counters through
 * ServerRequest together with a lowercase MD5 checksum built from the same values. When the
 * game-actions upload fails, its error callback calls Save. When it succeeds, it deletes the file
 * named after the run's Guid, so a saved run and its upload share one file name. WriteTo and
 * ReadFrom fix the file layout and must list the fields in the same order. LoadGames and LoadGame
 * read the files back, skipping failures or returning null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.Client.Network;
using UnityEngine;

namespace Assets.Scripts.Client {
    [Serializable]
    public class YuuGame {
        /// <summary>
        /// Starts the powerup list empty so ReadFrom can append to it directly.
        /// </summary>
        public YuuGame() {
            this.UsedPowerups = new List<int>();
        }

        /// <summary>
        /// Identifies the run; Save assigns a new one when it is still empty, and the file name
        /// game_&lt;32 hex digits&gt;.dat is built from it.
        /// </summary>
        public Guid Guid { get; set; }

        public int CharacterId { get; set; }

        public int RoomId { get; set; }

        public int JumpsMade { get; set; }

        /// <summary>
        /// Kept as a double, but the uploads and checksums cast it to long, which drops the
        /// fraction: 1234.9 becomes 1234.
        /// </summary>
        public double GatheredViews { get; set; }

        public int CollectedCameras { get; set; }

        public int CollectedYuuros { get; set; }

        public int BeatenEnemies { get; set; }

        public int CollectedViralVideos { get; set; }

        public int CollectedCollabs { get; set; }

        public int UsedSaveMes { get; set; }

        /// <summary>
        /// Like GatheredViews, this is sent and hashed as a truncated long, so 61.5 becomes 61.
        /// </summary>
        public double RunTime { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// WriteTo treats a null list as empty, writing a count of 0.
        /// </summary>
        public List<int> UsedPowerups { get; set; }

        /// <summary>
        /// Hashes the UTF-8 bytes of the source and returns the 16-byte digest as 32 lowercase hex
        /// characters, two per byte.
        /// </summary>
        private string GenerateMD5(string source) {
            var md5 = MD5.Create();
            byte[] data = md5.ComputeHash(Encoding.UTF8.GetBytes(source));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++) {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        public void SendToServer(bool deleteSaveOnSuccess = false) {
            // The ten placeholders are concatenated without separators, in the same order as the
            // values sent below.
            const string checksumPattern = "{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}";

            // Example: CharacterId 3, GatheredViews 1234.9, RunTime 61.5 and every other counter 0
            // give "3123400000610" followed by the timestamp text. The timestamp is formatted from
            // Timestamp as it stands, with a literal T and Z added and no time zone conversion.
            var checksum = GenerateMD5(string.Format(checksumPattern, CharacterId, (long)GatheredViews, CollectedYuuros, BeatenEnemies, JumpsMade, CollectedViralVideos, CollectedCollabs, (long)RunTime, CollectedCameras, Timestamp.ToString("yyyy-MM-dd") + "T" + Timestamp.ToString("HH:mm:ss") + "Z"));

            // Each value is sent as a string under the key listed, except the powerup list, which
            // is passed as the list object itself.
            new ServerRequest(RequestType.GameActions, new Dictionary<string, object> {
                                                                                                    {"hid", CharacterId.ToString()},
                                                                                                    {"pid", ((long)GatheredViews).ToString()},
                                                                                                    {"crid", CollectedYuuros.ToString()},
                                                                                                    {"eid", BeatenEnemies.ToString()},
                                                                                                    {"aid", JumpsMade.ToString()},
                                                                                                    {"vid", CollectedViralVideos.ToString()},
                                                                                                    {"coid", CollectedCollabs.ToString()},
                                                                                                    {"did", ((long)RunTime).ToString()},
                                                                                                    {"cid", CollectedCameras.ToString()},
                                                                                                    {"timestamp", Timestamp.ToString("yyyy-MM-dd") + "T" + Timestamp.ToString("HH:mm:ss") + "Z"},
                                                                                                    {"chks", checksum},
                                                                                                    {"iid", UsedPowerups}
                                                                                                }, response => {
                                                                                                                       try
                                                                                                                       {
                                                                                                                           // On success, the saved copy of this run is removed,
                                                                                                                           // using the same folder and name pattern as Save; an
                                                                                                                           // exception here is only logged.
                                                                                                                           File.Delete(Path.Combine(Path.Combine(Application.persistentDataPath, "games"), "game_" + Guid.ToString("N") + ".dat"));
                                                                                                                       }
                                                                                                                       catch (Exception e)
                                                                                                                       {
                                                                                                                           // Any exception from the delete is logged and does
                                                                                                                           // not reach the request.
                                                                                                                           Debug.LogError(e);
                                                                                                                       }
                                                                                                                   }, (errorCode, errorMsg) => Save());
        }

        /// <summary>
        /// Posts the run's counters as a social post request and logs a Twitter social event
        /// through analytics. The request's result callbacks do nothing.
        /// </summary>
        public void TweetThis() {
            // Uses the same concatenation as SendToServer but without the timestamp, so the two
            // checksums differ for the same run.
            string checksum = GenerateMD5($"{CharacterId}{(long) GatheredViews}{CollectedYuuros}{BeatenEnemies}{JumpsMade}{CollectedViralVideos}{CollectedCollabs}{(long) RunTime}{CollectedCameras}");


            new ServerRequest(RequestType.Redtweet, new Dictionary<string, object> {
                                                                                       {"hid", CharacterId.ToString()},
                                                                                       {"pid", ((long)GatheredViews).ToString()},
                                                                                       {"crid", CollectedYuuros.ToString()},
                                                                                       {"eid", BeatenEnemies.ToString()},
                                                                                       {"aid", JumpsMade.ToString()},
                                                                                       {"vid", CollectedViralVideos.ToString()},
                                                                                       {"coid", CollectedCollabs.ToString()},
                                                                                       {"did", ((long)RunTime).ToString()},
                                                                                       {"cid", CollectedCameras.ToString()},
                                                                                       {"chks", checksum},
                                                                                       {"iid", UsedPowerups}
                                                                                   }, response => {
                                                                                      }, (errorCode, errorMsg) => {
                                                                                         });

            // This is logged as soon as the request is created and does not depend on the
            // request's outcome.
            Game.Instance.Analytics.LogSocial("Twitter", "TweetGame", "YuuGame");
        }

        /// <summary>
        /// Layout: 16 Guid bytes; four 32-bit ints; a double; six ints; a double; the 64-bit binary
        /// form of Timestamp; then a powerup count followed by that many ints. BinaryWriter writes
        /// little-endian.
        /// </summary>
        private void WriteTo(Stream stream) {
            var writer = new BinaryWriter(stream);
            writer.Write(Guid.ToByteArray());
            writer.Write(CharacterId);
            writer.Write(RoomId);
            writer.Write(JumpsMade);
            writer.Write(GatheredViews);
            writer.Write(CollectedCameras);
            writer.Write(CollectedYuuros);
            writer.Write(BeatenEnemies);
            writer.Write(CollectedViralVideos);
            writer.Write(CollectedCollabs);
            writer.Write(UsedSaveMes);
            writer.Write(RunTime);
            // ToBinary keeps the DateTime's Kind, so FromBinary in ReadFrom restores both the
            // value and its Kind.
            writer.Write(Timestamp.ToBinary());

            var powerups = UsedPowerups ?? new List<int>();
            writer.Write(powerups.Count);
            foreach(var powerup in powerups)
                writer.Write(powerup);

            // Flushes the writer's buffer into the stream before the caller's using block closes
            // the file.
            writer.Flush();
        }

        /// <summary>
        /// Reads fields in exactly the order WriteTo writes them. A shorter file makes the reader
        /// throw, and a reordered layout would silently put values in the wrong fields.
        /// </summary>
        private static YuuGame ReadFrom(Stream stream) {
            var reader = new BinaryReader(stream);
            var game = new YuuGame();
            // ReadBytes returns fewer bytes at end of stream, and the Guid constructor throws
            // unless it gets exactly 16.
            game.Guid = new Guid(reader.ReadBytes(16));
            game.CharacterId = reader.ReadInt32();
            game.RoomId = reader.ReadInt32();
            game.JumpsMade = reader.ReadInt32();
            game.GatheredViews = reader.ReadDouble();
            game.CollectedCameras = reader.ReadInt32();
            game.CollectedYuuros = reader.ReadInt32();
            game.BeatenEnemies = reader.ReadInt32();
            game.CollectedViralVideos = reader.ReadInt32();
            game.CollectedCollabs = reader.ReadInt32();
            game.UsedSaveMes = reader.ReadInt32();
            game.RunTime = reader.ReadDouble();
            game.Timestamp = DateTime.FromBinary(reader.ReadInt64());

            // The loop trusts the stored count; a count larger than the remaining data ends in an
            // end-of-stream exception.
            var count = reader.ReadInt32();
            for(int i = 0; i < count; i++)
                game.UsedPowerups.Add(reader.ReadInt32());

            return game;
        }

        /// <summary>
        /// Writes the run to the given path, or to the games folder under its Guid name when no
        /// path is given. Any exception from opening or writing is swallowed, so the caller is not
        /// told whether the file exists.
        /// </summary>
        public void Save(string path = null) {
            // A Guid is needed first, because the default file name and the later delete after
            // upload both come from it.
            if(this.Guid == Guid.Empty)
                this.Guid = Guid.NewGuid();

            // The games folder is created even when an explicit path is given.
            var gamesPath = Path.Combine(Application.persistentDataPath, "games");

            if(!Directory.Exists(gamesPath))
                Directory.CreateDirectory(gamesPath);

            try
            {
                var targetPath = path == null ? Path.Combine(gamesPath, "game_" + Guid.ToString("N") + ".dat") : path;
                // FileMode.Create replaces an existing file, so saving the same run again
                // overwrites its earlier copy.
                using(var file = File.Open(targetPath, FileMode.Create))
                    WriteTo(file);
            }
            catch 
            {}
        }
        /// <summary>
        /// Returns every run that can be read from the games folder, or an empty array when the
        /// folder does not exist.
        /// </summary>
        public static IEnumerable<YuuGame> LoadGames() {
            var gamesPath = Path.Combine(Application.persistentDataPath, "games");

            if(!Directory.Exists(gamesPath))
                return new YuuGame[0];

            var files = Directory.GetFiles(gamesPath);

            var result = new List<YuuGame>();
            // Every file in the folder is tried, whatever its name. A file that cannot be opened
            // or parsed is skipped by the empty catch.
            foreach(var file in files)
            {
                try
                {
                    using(var dataStream = File.Open(file, FileMode.Open))
                    {
                        var game = ReadFrom(dataStream);
                        if(game != null)
                            result.Add(game);
                    }
                }
                catch 
                {}
            }

            return result;
        }
        /// <summary>
        /// Returns null on any failure: a missing file, no access, or a file that is too short.
        /// </summary>
        public static YuuGame LoadGame(string path) {
            try
            {
                using(var dataStream = File.Open(path, FileMode.Open))
                {
                    return ReadFrom(dataStream);
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
