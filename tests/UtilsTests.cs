/*
 * Covers the utility helpers one at a time: array and dictionary helpers, hashes, file reading and
 * writing, the thread and lock helpers, the null-skipping call extensions, the FPS counter, the
 * debug asserts and string formatting. Most tests call a helper on small inputs and compare the
 * result with a hand-worked value. Tests whose helpers write to the log read it through
 * LogCapture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class UtilsTests
{
    [Fact]
    public void ArrayHelperSetOperations()
    {
        // Keeps the elements of the first array that are missing from the second, in their
        // original order.
        Assert.Equal(new[] { 1, 3 }, ArrayHelper.Difference(new[] { 1, 2, 3 }, new[] { 2, 4 }));
        Assert.Empty(ArrayHelper.Difference(new int[0], new[] { 2, 4 }));

        int[] arr = { 1, 2, 1 };
        // Only the first match is removed, so {1,2,1} becomes {2,1}.
        Assert.True(ArrayHelper.Remove(ref arr, 1));
        Assert.Equal(new[] { 2, 1 }, arr);
        Assert.False(ArrayHelper.Remove(ref arr, 5));
        ArrayHelper.Add(ref arr, 7);
        Assert.Equal(new[] { 2, 1, 7 }, arr);
        Assert.True(arr.Exists(7));
        // Each element is followed by ", ", including the last one.
        Assert.Equal("2, 1, 7, ", arr.PrintArr());
        arr.SetToAll(0);
        Assert.Equal(new[] { 0, 0, 0 }, arr);
        Assert.True(ArrayHelper.NullOrEmpty<int>(null));

        List<int> list = new List<int> { 1, 2, 3, 4, 5 };
        // Shuffle leaves a random order, so sorting it back only checks that no element was lost
        // or duplicated.
        list.Shuffle();
        list.Sort();
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list);
    }

    [Fact]
    public void DictionaryHelperCombines()
    {
        var one = new Dictionary<string, int> { { "a", 1 }, { "b", 2 } };
        var other = new Dictionary<string, int> { { "a", 10 }, { "c", 3 } };

        // Reflect swaps keys and values, so value 2 maps back to "b".
        Assert.Equal("b", DictionaryHelper.Reflect(one)[2]);
        // The flag picks whose value a shared key keeps: true keeps the first dictionary's 1,
        // false keeps the second's 10.
        Assert.Equal(1, DictionaryHelper.Intersection(one, other, true)["a"]);
        Assert.Equal(10, DictionaryHelper.Intersection(one, other, false)["a"]);
        var union = DictionaryHelper.Union(one, other, true);
        Assert.Equal(3, union.Count);
        Assert.Equal(1, union["a"]);
        Assert.Equal(10, DictionaryHelper.Union(one, other, false)["a"]);
        Assert.Equal(new[] { "b" }, DictionaryHelper.Subtract(one, other).Keys);
        // Each key is paired with the value "one" holds under its mapped name. "y" maps to "z",
        // which is absent from "one", so it is dropped.
        var link = DictionaryHelper.LinkWithKey(new Dictionary<string, string> { { "x", "a" }, { "y", "z" } }, one);
        Assert.Single(link);
        Assert.Equal(1, link["x"]);
        Assert.Equal(2, DictionaryHelper.ToList(one).Count);
    }

    [Fact]
    public void HashesGiveKnownValues()
    {
        // This is the standard MD5 digest of "hello" in lowercase hex.
        Assert.Equal("5d41402abc4b2a76b9719d911017c592", HashUtils.MD5Hash("hello"));
        // Equal items cancel in pairs, and the order of the items does not change the result.
        Assert.Equal(0, HashUtils.XORHash("a", 5, "a", 5));
        Assert.Equal(HashUtils.XORHash(1, 2), HashUtils.XORHash(new List<int> { 2, 1 }));

        Assert.Equal(0xca2e9442u, JenkinsHash.Generate("a"));
        const string fox = "The quick brown fox jumps over the lazy dog";
        Assert.Equal(0x519e91f5u, JenkinsHash.Generate(fox));
        // The string, byte and StringBuilder overloads agree on ASCII text.
        Assert.Equal(0x519e91f5u, JenkinsHash.Generate(Encoding.ASCII.GetBytes(fox)));
        Assert.Equal(0x519e91f5u, JenkinsHash.Generate(new StringBuilder(fox)));
        // The second argument limits hashing to the first byte, so the result matches the hash of
        // "a".
        Assert.Equal(0xca2e9442u, JenkinsHash.Generate(Encoding.ASCII.GetBytes("ab"), 1));
    }

    [Fact]
    public void FilesAreWrittenWithOneBomAndCopied()
    {
        string root = Path.Combine(Path.GetTempPath(), "utils-files-" + Guid.NewGuid());
        string file = Path.Combine(root, "src", "sub", "a.txt");
        FileHelper.WriteToFile(file, "старое");
        // The missing directories are created, and the second write replaces the first.
        FileHelper.WriteToFile(file, "привет");

        string text;
        Assert.True(FileHelper.ReadFile(file, out text));
        Assert.Equal("привет", text);
        byte[] bytes = new byte[100];
        int length = FileHelper.ReadFile(file, ref bytes);
        // The length is three BOM bytes plus the UTF-8 text, so a second BOM would make it longer.
        Assert.Equal(3 + Encoding.UTF8.GetByteCount("привет"), length);
        Assert.Equal(length, FileHelper.GetFileSize(file));
        // 0xD0 right after the single BOM is the first byte of the UTF-8 text.
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF, 0xD0 }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });

        FileWriter writer = FileWriter.Create(Path.Combine(root, "src", "b.txt"));
        writer.Write("one");
        writer.Write("two");
        writer.Close();
        // Six ASCII bytes plus a 3-byte BOM, since the two writes are joined without a separator.
        Assert.Equal(9L, FileHelper.GetFileSize(Path.Combine(root, "src", "b.txt")));

        // Copies the tree recursively, including the sub folder.
        FileHelper.CopyAll(new DirectoryInfo(Path.Combine(root, "src")), new DirectoryInfo(Path.Combine(root, "dst")));
        Assert.True(FileHelper.ReadFile(Path.Combine(root, "dst", "sub", "a.txt"), out text));
        Assert.Equal("привет", text);
        Assert.Equal("onetwo", File.ReadAllText(Path.Combine(root, "dst", "b.txt")));

        string missing = Path.Combine(root, "missing.txt");
        Assert.False(FileHelper.ReadFile(missing, out text));
        Assert.Null(text);
        // Passing true makes a missing file throw instead of returning false.
        Assert.Throws<FileNotFoundException>(() => FileHelper.ReadFile(missing, out text, true));
        Assert.Equal(0, FileHelper.ReadFile(missing, ref bytes));
        Assert.Equal(0L, FileHelper.GetFileSize(missing));
        Directory.Delete(root, true);
    }

    [Fact]
    public void AtomicValueIsSharedBetweenThreads()
    {
        AtomicValue<int> value = new AtomicValue<int>();
        Thread thread = new Thread(() => value.Value = 42);
        thread.Start();
        // Join makes sure the other thread's write has finished before the read.
        thread.Join();
        Assert.Equal(42, value.Value);
    }

    [Fact]
    public void MultipleLockRaisesOnFirstLockAndLastUnlock()
    {
        MultipleLock mLock = new MultipleLock();
        int locked = 0, unlocked = 0;
        mLock.OnLocked += () => locked++;
        mLock.OnUnlocked += () => unlocked++;
        using (LogCapture log = new LogCapture())
        {
            mLock.Lock("a", true);
            mLock.Lock("b", true);
            // A duplicate key with the false flag is ignored and leaves the log empty, while a
            // duplicate with true below is logged.
            mLock.Lock("a", false);
            Assert.True(mLock.isLocked);
            mLock.Unlock("a", true);
            // The lock stays held while "b" is still in.
            Assert.Equal(0, unlocked);
            mLock.Unlock("b", true);
            Assert.False(mLock.isLocked);
            Assert.Equal(1, locked);
            Assert.Equal(1, unlocked);
            Assert.Equal("", log.text);

            mLock.Lock("c", true);
            mLock.Lock("c", true);
            mLock.Unlock("x", true);
            // Reset releases the lock without raising OnUnlocked, so the count stays at 1.
            mLock.Reset();
            Assert.False(mLock.isLocked);
            Assert.Equal(1, unlocked);
            Assert.Contains("[MultipleLock] key not added: c", log.text);
            Assert.Contains("[MultipleLock] key not removed: x", log.text);
        }
    }

    [Fact]
    public void SaveCallsSkipNullAndCatchLogs()
    {
        Action nothing = null;
        // A null delegate is skipped rather than raising NullReferenceException.
        nothing.Call();
        int sum = 0;
        Action<int, int, int> add = (a, b, c) => sum += a + b + c;
        add.Call(1, 2, 3);
        Assert.Equal(6, sum);

        Action<int> failing = x => { throw new InvalidOperationException("bad " + x); };
        using (LogCapture log = new LogCapture())
        {
            failing.CallAndCatch(7);
            Assert.Contains("System.InvalidOperationException: bad 7", log.text);
        }
        // Call lets the exception through, unlike CallAndCatch above.
        Assert.Throws<InvalidOperationException>(() => failing.Call(7));
    }

    [Fact]
    public void FPSCounterAveragesTheLastFiftyFrames()
    {
        FPSCounter counter = new FPSCounter();
        for (int i = 0; i < 50; ++i)
            counter.Update(0.01f);
        Assert.Equal(100, counter.fps);
        for (int i = 0; i < 25; ++i)
            counter.Update(0.03f);
        // The counter averages over the last 50 frames: 25×0.01 + 25×0.03 = 1 s across 50 frames
        // gives 50 fps.
        Assert.Equal(50, counter.fps);
    }

    [Fact]
    public void DebugUtilsAssertsThrowInTheEditor()
    {
        DebugUtils.Assert(true, "fine");
        // The thrown exception is exactly System.Exception and carries the message.
        Assert.Equal("no", Assert.Throws<Exception>(() => DebugUtils.Assert(false, "no")).Message);
        Assert.Throws<Exception>(() => DebugUtils.Assert(false));
        DebugUtils.AssertEquals("a", "a");
        Assert.Contains("excpected: a\nreal: b", Assert.Throws<Exception>(() => DebugUtils.AssertEquals("a", "b")).Message);
        using (LogCapture log = new LogCapture())
        {
            DebugUtils.LogException("broken");
            Assert.Contains("System.Exception: broken", log.text);
        }
    }

    [Fact]
    public void TestStringUtilsPassesOnStart()
    {
        using (LogCapture log = new LogCapture())
        {
            GameObject go = new GameObject("StringUtilsTest");
            go.AddComponent<TestStringUtils>();
            // The component runs its checks during the first frame and reports the outcome through
            // the log.
            Engine.Frame(0.02f);
            GameObject.Destroy(go);
            Assert.Contains("===== Test completed successfull =====", log.text);
            Assert.DoesNotContain("Test failed", log.text);
        }
    }

    [Fact]
    public void StringUtilsRules()
    {
        // Digits are grouped in threes from the right with the given separator, and the sign stays
        // in front.
        Assert.Equal("-1 234 567", StringUtils.FormatNumber(-1234567, 3, ' '));
        Assert.True(StringUtils.IsEmptyOrZero(null));
        Assert.True(StringUtils.IsEmptyOrZero(""));
        Assert.False(StringUtils.IsEmptyOrZero("0"));

        SystemLanguage language;
        Assert.True(StringUtils.TryParseEnum("Russian", out language));
        Assert.Equal(SystemLanguage.Russian, language);
        // Only names parse: a numeric string, an unknown name and null all fail.
        Assert.False(StringUtils.TryParseEnum("10", out language));
        Assert.False(StringUtils.TryParseEnum("Klingon", out language));
        Assert.False(StringUtils.TryParseEnum(null, out language));
    }
}
