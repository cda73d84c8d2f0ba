/*
 * Exercises the add-on fingerprint types on feeds built in memory. File and AddOn build an add-on
 * with one latest file. Match walks the feed the way the client does and fills a
 * FingerprintMatchResult, and the first test reads its exact, partial and unmatched lists. The
 * other tests check FuzzyMatch, which counts hits only within one named folder, and check how a
 * FeedFile joins its folder, URL and file name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dratavo.AddOns;
using Xunit;

namespace Dratavo.Tests.AddOns
{
    public class FingerprintMatchingTests
    {
        /// <summary>
        /// Each folder's fingerprints go under its name in FolderFeedFingerprints and are also
        /// appended, in argument order, to the flat Fingerprints list. For example, ("Beta", {10,
        /// 11}) and ("BetaExtras", {12, 13}) give a flat list of 10, 11, 12, 13.
        /// </summary>
        static AddOnFile File(params (string folder, long[] prints)[] folders)
        {
            var file = new AddOnFile();
            foreach (var f in folders)
            {
                file.FolderFingerprints[f.folder] = f.prints.ToList();
                file.Fingerprints.AddRange(f.prints);
            }
            return file;
        }

        static AddOn AddOn(int id, AddOnFile file) => new AddOn { Id = id, LatestFiles = new List<AddOnFile> { file } };

        // The client's walk over the feed: every latest file is an exact match, a partial one, or none.
        static FingerprintMatchResult Match(IEnumerable<AddOn> feed, List<long> installed)
        {
            var result = new FingerprintMatchResult { InstalledFingerprints = installed };
            foreach (var addOn in feed)
                foreach (var file in addOn.LatestFiles)
                {
                    var match = new FingerprintMatch(addOn, file);
                    // An exact match adds the file's whole flat list to ExactFingerprints and then
                    // skips the partial check, so a file lands in at most one of the two lists.
                    if (match.IsExactMatch(installed))
                    {
                        result.ExactMatches.Add(match);
                        result.ExactFingerprints.AddRange(file.Fingerprints);
                        continue;
                    }
                    var partial = match.GetPartialMatchFingerprints(installed);
                    // A file with no installed fingerprint at all, such as gamma's 20 and 21
                    // below, goes into neither list.
                    if (partial.Count > 0)
                    {
                        result.PartialMatches.Add(match);
                        // The list is keyed by the add-on id, so a second partial file of the same
                        // add-on would replace the first file's list.
                        result.PartialMatchFingerprints[match.Id] = partial;
                    }
                }
            return result;
        }

        [Fact]
        public void InstalledFolders_MatchFeed_ExactPartialFuzzyAndUnmatched()
        {
            var alpha = AddOn(101, File(("Alpha", new long[] { 1, 2, 3 })));
            var beta = AddOn(202, File(("Beta", new long[] { 10, 11 }), ("BetaExtras", new long[] { 12, 13 })));
            var gamma = AddOn(303, File(("Gamma", new long[] { 20, 21 })));
            // installed folders: Alpha as shipped, Beta with one changed file (99), a loose folder (50)
            var installedBeta = new List<long> { 10, 11, 99 };
            // Installed is 1, 2, 3, 10, 11, 99, 50. Alpha's 1, 2 and 3 are all present, so Alpha
            // is exact. Beta has 10 and 11 of its 10 to 13, so Beta is partial. Gamma has none.
            var installed = new List<long> { 1, 2, 3 }.Concat(installedBeta).Concat(new long[] { 50 }).ToList();

            var result = Match(new[] { alpha, beta, gamma }, installed);

            var exact = Assert.Single(result.ExactMatches);
            Assert.Equal(101, exact.Id);
            Assert.Same(alpha.LatestFiles, exact.LatestFiles);
            var partial = Assert.Single(result.PartialMatches);
            Assert.Equal(202, partial.Id);
            // Only the fingerprints that are both installed and in the file are expected: 99 and
            // Beta's 12 and 13 are absent.
            Assert.Equal(new long[] { 10, 11 }, result.PartialMatchFingerprints[202]);
            // The count runs over Beta's own installed folder (10, 11, 99). The 10 and 11 hit the
            // "Beta" folder, while 99 is in no folder.
            Assert.Equal(2, new FuzzyMatch("Beta", beta, partial.File).FuzzyMatchCount(installedBeta));
            // Only Alpha's exact fingerprints leave the unmatched list, in installed order. Beta's
            // partial hits 10 and 11 still count as unmatched.
            Assert.Equal(new long[] { 10, 11, 99, 50 }, result.UnmatchedFingerprints);
        }

        [Fact]
        public void FuzzyMatch_CountsOnlyTheNamedFolder_AndThrowsForAFolderNotInTheFile()
        {
            var beta = AddOn(202, File(("Beta", new long[] { 10, 11 }), ("BetaExtras", new long[] { 12, 13 })));
            var file = beta.LatestFiles[0];

            // 12 belongs to the file but to its other folder: no fuzzy hit for "Beta"
            Assert.Equal(1, new FuzzyMatch("Beta", beta, file).FuzzyMatchCount(new List<long> { 11, 12, 7 }));
            // A folder name the file lacks fails already in the constructor, before any count is
            // taken.
            Assert.Throws<KeyNotFoundException>(() => new FuzzyMatch("Delta", beta, file));
        }

        /// <summary>
        /// Supplies only the three path parts, so the joined paths come from the FeedFile base
        /// class.
        /// </summary>
        class FolderFeed : FeedFile<Game>
        {
            public override string RelativeFolderPath => "games";
            public override string RelativeUrlPath => "feed/v10";
            public override string FileName => "games.json";
        }

        [Fact]
        public void FeedFile_FilePathIsInTheFolderPath_UrlPathInTheUrlPath()
        {
            var feed = new FolderFeed();
            Assert.Equal(Path.Combine("games", "games.json"), feed.FullRelativeFilePath);
            // The URL path is expected to be joined with Path.Combine too, so it uses the
            // platform's separator.
            Assert.Equal(Path.Combine("feed/v10", "games.json"), feed.FullRelativeUrlPath);
        }
    }
}
