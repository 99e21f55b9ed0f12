/*
 * Runs against the shared GameFixture game and its local game server. The bundle test first waits
 * for a bundle from the first start. It then builds a second Server from a copied data folder
 * whose bundle list names one extra bundle, and restarts the game on that server. Finally it
 * checks that the extra bundle is downloaded and recorded with the hash of the served file. The
 * localization test builds a label and reads the text that its LocalizationComponent wrote into
 * it. Dispose stops the second server only if the bundle test created one.
 */
using System;
using System.IO;
using System.Reflection;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.Localization;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The static content: the bundles that the server's bundle list names, and the localization of the screens' labels.</summary>
    [Collection("Engine")]
    public class ContentTests : IClassFixture<GameFixture>, IDisposable
    {
        /// <summary>
        /// The extra bundle: its key in bundles.json and also its relative file path under the
        /// copy's bundles folder.
        /// </summary>
        private const string Newer = "characters/heroes/Brawler/prefabs/Brawler_2";
        private readonly GameFixture _game;
        /// <summary>
        /// Stays null unless the bundle test ran, which is why Dispose checks it.
        /// </summary>
        private Server _newer;

        public ContentTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ASecondStartWithANewerBundleList_DownloadsTheNewBundleAndChecksIt_AndABundleNotInTheListIsNotFound()
        {
            AssetBundleManager bundles = AssetBundleManager.Instance;
            // Waiting for a bundle of the first start ensures the first bundle list has been
            // loaded before Newer is shown to be absent.
            Assert.True(_game.RunUntil(() => bundles.Contains("scenes/prank/prank_city")));
            Assert.False(bundles.Contains(Newer));
            // The second server serves the copied data, keeps its state file in the fixture folder
            // and discards its log output.
            _newer = new Server(NewerData(Path.Combine(_game.Folder, "newer-data")), Path.Combine(_game.Folder, "gameserver.json"), TextWriter.Null);
            _newer.Start(0);

            _game.Restart(_newer);

            Assert.True(_game.RunUntil(() => bundles.Contains(Newer)), "the newer bundle is not downloaded");
            // The hash comes from the served bytes through the same helper the file system uses,
            // so the entry must match the file's content and not just its name.
            uint served = AssetFileUtil.GetHashFromFile(File.ReadAllBytes(Path.Combine(_game.Folder, "newer-data", "bundles", Newer)));
            Assert.True(bundles.FileSystem.ContainsEntry(Newer, served));
            // A path named in neither list throws FileNotFoundException at once instead of
            // starting a download.
            Assert.Throws<FileNotFoundException>(() => bundles.RequestBundle("characters/heroes/Nobody/prefabs/Nobody_1"));
        }

        [Fact]
        public void ALabelsLocalizationComponent_ShowsTheTextOfAKeyTheDataHolds_AndAnUnknownKeyAsItself()
        {
            Assert.Equal("Logging in...", Label("loadaccount"));
            Assert.Equal("no_such_key", Label("no_such_key"));
        }

        public void Dispose()
        {
            if (_newer != null) _newer.Dispose();
        }

        /// <summary>A label of a screen: a Text with the LocalizationComponent of the key, shown.</summary>
        private static string Label(string key)
        {
            // The object starts inactive so that the component's private _key can be set before it
            // is enabled. Activating the object then makes the component write the localized text
            // into the Text.
            var label = new GameObject("label");
            label.SetActive(false);
            label.AddComponent<Text>();
            typeof(LocalizationComponent).GetField("_key", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(label.AddComponent<LocalizationComponent>(), key);
            label.SetActive(true);
            return label.GetComponent<Text>().text;
        }

        /// <summary>The server's data copied into the folder (its content folders made absolute) with one more bundle in its list.</summary>
        internal static string NewerData(string copy)
        {
            // Files are copied with their relative paths kept. File.Copy without overwrite throws
            // if a file is already there, so the copy folder must be new.
            string data = GameServer.Program.FindDataFolder();
            foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(copy, Path.GetRelativePath(data, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }

            JObject types = JObject.Parse(File.ReadAllText(Path.Combine(copy, "content.json")));
            foreach (JProperty type in types.Properties())
            {
                // Relative Folder values are resolved against the original data folder, so they
                // name the same folders once content.json lives in the copy. Entries without a
                // Folder are left unchanged.
                if (type.Value["Folder"] != null) type.Value["Folder"] = Path.GetFullPath(Path.Combine(data, (string)type.Value["Folder"]));
            }

            File.WriteAllText(Path.Combine(copy, "content.json"), types.ToString());
            // The new entry is added to BundleEntryList with MandatoryContent status.
            JObject list = JObject.Parse(File.ReadAllText(Path.Combine(copy, "bundles.json")));
            ((JArray)list["BundleEntryList"]).Add(new JObject { ["LocalPath"] = Newer, ["Status"] = "MandatoryContent" });
            File.WriteAllText(Path.Combine(copy, "bundles.json"), list.ToString());
            // The bundle file is plain text. The test only checks that it is downloaded and that
            // its hash matches.
            File.WriteAllText(Path.Combine(copy, "bundles", Newer), "A newer blank bundle.\n");
            return copy;
        }
    }
}
