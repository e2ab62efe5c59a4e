/*
 * Checks the Core utility extensions on small sample values. The areas covered are string checks,
 * DES encryption with key and iv padding, full-width to half-width conversion, JSON, XML and
 * binary round trips, map-reduce, enum metadata, type conversion and the object helpers. CoreItem
 * is the shared sample. AssertSame counts two items as equal when they are distinct objects with
 * matching JSON, and the round-trip checks use it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.Core.Collections;
using WorkStation.Frameworks.Core.Extensions;
using WorkStation.Frameworks.Core.Json;
using WorkStation.Frameworks.Core.Util;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    /// <summary>
    /// Green has no Description; GetEnumInfo reports it with a null description and EnumUtil with
    /// an empty one.
    /// </summary>
    public enum CoreColor
    {
        [Description("红")]
        Red = 1,
        Green = 2,
        [Description("蓝")]
        Blue = 4
    }

    /// <summary>
    /// The attribute lets the binary round trips in the serialization test serialize this type.
    /// </summary>
    [Serializable]
    public class CoreItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<string> Tags { get; set; }
    }

    public class CoreUtilTests
    {
        /// <summary>
        /// Posted file backed by a MemoryStream that overrides only InputStream and ContentLength;
        /// any other HttpPostedFileBase member throws NotImplementedException.
        /// </summary>
        private class CoreFile : HttpPostedFileBase
        {
            private readonly MemoryStream _stream;

            public CoreFile(byte[] bytes)
            {
                _stream = new MemoryStream(bytes);
            }

            public override Stream InputStream { get { return _stream; } }

            public override int ContentLength { get { return (int)_stream.Length; } }
        }

        /// <summary>
        /// Passes only for two distinct instances whose JSON matches, so a method that hands back
        /// its input object fails it.
        /// </summary>
        private static void AssertSame(CoreItem expected, CoreItem actual)
        {
            Assert.NotSame(expected, actual);
            Assert.Equal(expected.ToJson(), actual.ToJson());
        }

        [Fact]
        public void StringChecksDesToDbcAndJson()
        {
            Assert.True("-1.5".IsNumber());
            // IsNumber needs digits after a decimal point, so "1." is refused.
            Assert.False("1.".IsNumber());
            Assert.True("-12".IsInteger());
            Assert.False("1.5".IsInteger());
            Assert.True("a.b@c.com".IsEmail());
            Assert.False("a.b.com".IsEmail());
            // IsEmail must match the whole string, so an address inside a sentence is refused.
            Assert.False("mail a.b@c.com now".IsEmail());

            // Both a two-character and an eleven-character key must round-trip the mixed non-ASCII
            // and ASCII text.
            foreach (string key in new[] { "ab", "abcdefghijk" })
            {
                string secret = "数据 data".DESEncrypt(key);
                Assert.NotEqual("数据 data", secret);
                Assert.Equal("数据 data", secret.DESDecrypt(key));
            }
            // Keys are padded with 'X' or cut to eight characters, and so is the iv.
            Assert.Equal("text".DESEncrypt("abXXXXXX"), "text".DESEncrypt("ab"));
            Assert.Equal("text".DESEncrypt("abcdefgh"), "text".DESEncrypt("abcdefghijk"));
            Assert.Equal("text".DESEncrypt("k", "12345678"), "text".DESEncrypt("k", "123456789"));
            // With padding, "1234" becomes "1234XXXX", which differs from "12345678", so the
            // ciphertexts differ; "123456789" is cut to "12345678" and matches.
            Assert.NotEqual("text".DESEncrypt("k", "12345678"), "text".DESEncrypt("k", "1234"));

            // ToDBC maps full-width letters, digits, punctuation and the ideographic space to
            // their ASCII forms.
            Assert.Equal("ABC 123!", "ＡＢＣ　１２３！".ToDBC());
            Assert.Equal("x", "{\"Id\":3,\"Name\":\"x\"}".JsonToObject<CoreItem>().Name);
        }

        [Fact]
        public void JsonRoundTripAndExtensions()
        {
            var item = new CoreItem { Id = 3, Name = "名", Tags = new List<string> { "a" } };
            string json = JsonHelper.ToJson(item);
            // The ToJson extension and JsonHelper.ToJson produce identical text.
            Assert.Equal(json, item.ToJson());
            AssertSame(item, JsonHelper.ToObject<CoreItem>(json));
            // Arrays serialize without spaces.
            Assert.Equal("[1,2]", new[] { 1, 2 }.ToJson());
        }

        [Fact]
        public void MapReduceParallelAndSequentialAgreeAndDynamicDictionary()
        {
            var lines = new[] { "a b a", "b c", "a" };
            Func<string, IEnumerable<KeyValuePair<string, int>>> map = l => l.Split(' ').Select(w => new KeyValuePair<string, int>(w, 1));
            Func<string, IEnumerable<int>, int> reduce = (k, values) => values.Sum();
            // map emits (word, 1) for each word and reduce sums per key: "a" occurs twice in the
            // first line and once in the last, giving 3.
            var counts = lines.MapReduce(map, reduce);
            Assert.Equal(3, counts["a"]);
            // The parallel result has no fixed order, so both results are sorted by key before
            // comparing.
            Assert.Equal(counts.OrderBy(v => v.Key), lines.ParallelMapReduce(map, reduce).OrderBy(v => v.Key));

            var seen = new List<string>();
            // ForEach passes each element with its zero-based index.
            lines.ForEach((l, i) => seen.Add(i + l));
            Assert.Equal(new[] { "0a b a", "1b c", "2a" }, seen);

            dynamic bag = DynamicDictionary.CreateInstance();
            bag.Name = "x";
            // Setting Name twice keeps one member holding the last value, which is why the member
            // list has exactly one name.
            bag.Name = "y";
            Assert.Equal("y", (string)bag.Name);
            Assert.Equal(new[] { "Name" }, ((DynamicDictionary)bag).GetDynamicMemberNames());
            // Reading a member that was never set throws RuntimeBinderException rather than
            // returning null.
            Assert.Throws<RuntimeBinderException>(() => (object)bag.Other);
        }

        [Fact]
        public void BaseTypesAndEnumInfo()
        {
            // GetAllBaseType lists ancestors nearest first, stopping at Exception: neither the
            // type itself nor object is included.
            Assert.Equal(new[] { typeof(ArgumentNullException), typeof(ArgumentException), typeof(SystemException), typeof(Exception) },
                typeof(ArgumentNullException).GetAllBaseType());

            var info = typeof(CoreColor).GetEnumInfo();
            // Keys follow declaration order, each mapped to a (value, description) tuple; a
            // non-enum type yields null.
            Assert.Equal(new[] { "Red", "Green", "Blue" }, info.Keys);
            Assert.Equal(Tuple.Create(4, "蓝"), info["Blue"]);
            Assert.Null(info["Green"].Item2);
            Assert.Null(typeof(int).GetEnumInfo());

            Assert.Equal(CoreColor.Blue, EnumUtil<CoreColor>.GetEnumByName("Blue"));
            Assert.Equal(CoreColor.Green, EnumUtil<CoreColor>.GetEnumByValue(2));
            var entities = EnumUtil<CoreColor>.GetEnumInfo();
            Assert.Equal(new[] { "Red:1:红", "Green:2:", "Blue:4:蓝" }, entities.Select(v => v.EnumText + ":" + v.EnumValue + ":" + v.EnumDesc));
        }

        [Fact]
        public void ConvertToAndObjectHelpers()
        {
            object text = "x";
            // A value already of the target type comes back as the same reference.
            Assert.Same(text, text.ConvertTo<string>());
            // Enum names match without regard to case: "green" gives Green.
            Assert.Equal(CoreColor.Green, "green".ConvertTo<CoreColor>());
            Assert.Equal(42, "42".ConvertTo<int>());
            var guid = Guid.NewGuid();
            Assert.Equal(guid, guid.ToString().ConvertTo<Guid>());
            Assert.Equal(guid.ToString(), guid.ConvertTo<string>());
            // Without a default, an unconvertible value throws ApplicationException and null
            // throws ArgumentNullException.
            Assert.Throws<ApplicationException>(() => new object().ConvertTo<Guid>());
            Assert.Throws<ArgumentNullException>(() => ((object)null).ConvertTo<int>());
            // With a default and true, both a failed parse and null yield the default; with false
            // the FormatException from parsing escapes.
            Assert.Equal(7, "abc".ConvertTo(7, true));
            Assert.Equal(5, ((object)null).ConvertTo(5, true));
            Assert.Throws<FormatException>(() => "abc".ConvertTo(7, false));

            var item = new CoreItem { Id = 1, Tags = new List<string> { "t" } };
            var copy = item.Clone<CoreItem>();
            AssertSame(item, copy);
            // Clone copies deeply, so Tags is a new list too.
            Assert.NotSame(item.Tags, copy.Tags);

            Assert.Equal(3, "abc".Change(v => v.Length));
            // The second delegate is the fallback used when the value is null.
            Assert.Equal(-1, ((string)null).Change(v => v.Length, () => -1));
            var sb = new StringBuilder();
            // Continue runs the action and returns the same object; on null it skips the action
            // and returns null.
            Assert.Same(sb, sb.Continue(v => v.Append("x")));
            Assert.Equal("x", sb.ToString());
            Assert.Null(((StringBuilder)null).Continue(v => { throw new InvalidOperationException(); }));
        }

        [Fact]
        public void XmlAndBinarySerializationThroughFilesStringsAndBytes()
        {
            var item = new CoreItem { Id = 9, Name = "名称", Tags = new List<string> { "a", "b" } };
            // One temp file is overwritten by each format in turn and deleted in finally even when
            // an assert fails.
            string file = Path.Combine(Path.GetTempPath(), "core-test-item.xml");
            try
            {
                XmlUtil.SerializeSchemaObjectToFile(file, item);
                AssertSame(item, XmlUtil.DeserializeSchemaObjectFromFile<CoreItem>(file));
                XmlUtil.SerializeSchemaObjectToFile(file, item, Encoding.Unicode);
                // The encoding used to write must be given again to read the file back.
                AssertSame(item, XmlUtil.DeserializeSchemaObjectFromFile<CoreItem>(file, Encoding.Unicode));
                XmlUtil.BinSerializeObject(file, item);
                AssertSame(item, XmlUtil.BinDeserializeObject<CoreItem>(file));
            }
            finally
            {
                File.Delete(file);
            }

            AssertSame(item, XmlUtil.DeserializeSchemaObjectFromString<CoreItem>(XmlUtil.SerializeSchemaObjectToString(item)));
            AssertSame(item, XmlUtil.BinDeserializeObject<CoreItem>(new MemoryStream(XmlUtil.BinSerializeObject(item))));
            var clone = XmlUtil.FullCloneObject<CoreItem>(item);
            AssertSame(item, clone);
            Assert.NotSame(item.Tags, clone.Tags);
        }

        [Fact]
        public void PostedFileGetBytesReadsAllAndClosesTheStream()
        {
            var bytes = Encoding.UTF8.GetBytes("file content");
            var file = new CoreFile(bytes);
            Assert.Equal(bytes, file.GetBytes());
            // GetBytes reads the whole stream and then closes it, so CanRead is false afterwards.
            Assert.False(file.InputStream.CanRead);
        }
    }
}
