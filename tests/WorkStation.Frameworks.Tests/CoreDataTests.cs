/*
 * Tests the data helpers. The tests cover DataTable validation against rule specifications,
 * mapping readers and tables to objects with nullable and enum properties, and combining
 * specifications and expression trees. They also cover writing CSV files and building tables from
 * entities, with or without a column map. Each test builds its own in-memory data, and only the
 * CSV test touches the file system.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using WorkStation.Frameworks.Core.Data;
using WorkStation.Frameworks.Core.Data.DataTableValidate;
using WorkStation.Frameworks.Core.Data.DataTableValidate.Rules;
using WorkStation.Frameworks.Core.Data.Extensions;
using WorkStation.Frameworks.Core.Data.Linq;
using WorkStation.Frameworks.Core.Util;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    /// <summary>
    /// Id and Name carry ExcelColumn headers for EntitiesToDataTable, Score is nullable, and Color
    /// is a CoreColor enum.
    /// </summary>
    public class CoreRow
    {
        [ExcelColumn("编号")]
        public int Id { get; set; }
        public int? Score { get; set; }
        public CoreColor Color { get; set; }
        [ExcelColumn("名称")]
        public string Name { get; set; }
    }

    public class CoreDataTests
    {
        /// <summary>
        /// Builds a table named T with three string columns, Code, Name and Age, and one row per
        /// array.
        /// </summary>
        private static DataTable Table(params object[][] rows)
        {
            var table = new DataTable("T");
            table.Columns.Add("Code");
            table.Columns.Add("Name");
            table.Columns.Add("Age");
            foreach (var row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        [Fact]
        public void ValidateReportsRuleFailuresWithLineNumbersAndStopsOnFormat()
        {
            // The second row has a code with a leading space, an empty name and an age that is not
            // numeric.
            var table = Table(new object[] { "A", "x", "1" }, new object[] { " A", "", "abc" });
            var spec = new DefaultValidateSpecification
            {
                Rules = new List<IRule>
                {
                    new RequiredRule("Name"), new DataTypeRule<int>(new List<string> { "Age" }),
                    new CellDataRepeatRule("Code"), new EmptyDataTableRule(),
                    new DataTableFormatRule(new List<string> { "Code", "Name", "Age" })
                }
            };
            var results = table.Validate(spec);
            // Successes are included in the seven results, and only the three failures are
            // compared below.
            Assert.Equal(7, results.Count);
            Assert.Equal(new[] { "【Code】列有重复值。", "第3行【Name】列不能为空", "第3行的【Age】列的数据必须为Int32型" },
                results.Where(v => !v.IsSuccess).Select(v => v.Msg));

            // Clone copies the schema but no rows, so only the empty-table rule fails.
            Assert.Equal(new[] { "数据表中没有数据" }, table.Clone().Validate(spec).Where(v => !v.IsSuccess).Select(v => v.Msg));

            // The new format rule no longer lists Age, so the columns do not match.
            spec.Rules[4] = new DataTableFormatRule(new List<string> { "Code", "Name" });
            results = table.Validate(spec);
            // A single result shows that validation stops at the format failure and runs no other
            // rule.
            Assert.Single(results);
            Assert.False(results[0].IsSuccess);
        }

        [Fact]
        public void ReaderAndTableMapToNullableAndEnumProperties()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Score", typeof(int));
            table.Columns.Add("Color", typeof(int));
            table.Rows.Add(1, 5, 2);
            // The second row holds DBNull in Score and 0 in Color.
            table.Rows.Add(2, DBNull.Value, 0);

            using (var reader = table.CreateDataReader())
            {
                Assert.True(reader.HasColumn("Score"));
                Assert.False(reader.HasColumn("Name"));
                // A name containing a quote just reports false rather than failing.
                Assert.False(reader.HasColumn("O'Brien"));

                // The reader-based ToList2 and the table-based ToList must map identically, so
                // both run through the same assertions.
                foreach (var rows in new[] { reader.ToList2<CoreRow>(), table.ToList<CoreRow>() })
                {
                    Assert.Equal(new[] { 1, 2 }, rows.Select(v => v.Id));
                    // DBNull becomes null for the int? property.
                    Assert.Equal(new int?[] { 5, null }, rows.Select(v => v.Score));
                    // The integer 2 maps to CoreColor.Green, and 0 maps to the enum's zero value.
                    Assert.Equal(CoreColor.Green, rows[0].Color);
                    Assert.Equal((CoreColor)0, rows[1].Color);
                    // There is no Name column, so Name keeps its default of null.
                    Assert.Null(rows[0].Name);
                }
            }
        }

        [Fact]
        public void SpecificationsAndExpressionsCombine()
        {
            ISpecification<int> big = new Specification<int>(v => v > 10);
            // Worked cases: 12 is over 10 and even; 13 is odd; -1 passes through the Or branch; 5
            // fails both sides; Not turns 11's true into false.
            Assert.True(big.And(v => v % 2 == 0).IsSatisfiedBy(12));
            Assert.False(big.And(v => v % 2 == 0).IsSatisfiedBy(13));
            Assert.True(big.Or(v => v < 0).IsSatisfiedBy(-1));
            Assert.False(big.Or(v => v < 0).IsSatisfiedBy(5));
            Assert.False(big.Not().IsSatisfiedBy(11));

            // The two expressions use different parameter names, v and x, so And and Or must merge
            // them into one lambda that still compiles.
            Expression<Func<CoreRow, bool>> l = v => v.Id > 1, r = x => x.Score < 5;
            var and = l.And(r).Compile();
            var or = l.Or(r).Compile();
            var fromTrue = ExpressionExtensions.CreateTrueOriginalExpression<CoreRow>().And(r).Compile();
            var fromFalse = ExpressionExtensions.CreateFalseOriginalExpression<CoreRow>().Or(r).Compile();
            var rows = new[] { new CoreRow { Id = 2, Score = 1 }, new CoreRow { Id = 2, Score = 6 }, new CoreRow { Id = 1, Score = 1 } };
            // Rows (2,1), (2,6) and (1,1): the first passes both sides, the second fails Score < 5
            // and the third fails Id > 1.
            Assert.Equal(new[] { true, false, false }, rows.Select(and));
            // Every row meets at least one side, so Or is true for all three.
            Assert.Equal(new[] { true, true, true }, rows.Select(or));
            // Starting from constant true with And, or from constant false with Or, leaves r's own
            // outcome: Score below 5 gives true, false, true.
            Assert.Equal(new[] { true, false, true }, rows.Select(fromTrue));
            Assert.Equal(new[] { true, false, true }, rows.Select(fromFalse));

            Expression<Func<CoreRow, int>> member = v => v.Id, sum = v => v.Id + 1;
            Assert.Equal("Id", member.GetMemberInfo().Name);
            Assert.Equal("Id", member.TryGetMemberInfo().Name);
            // A computed body such as v.Id + 1 makes GetMemberInfo throw, while TryGetMemberInfo
            // returns null.
            Assert.Throws<Exception>(() => sum.GetMemberInfo());
            Assert.Null(sum.TryGetMemberInfo());

            Assert.Equal("AND", ExpressionExtensions.GetSQLFromExpressionType(ExpressionType.AndAlso));
            Assert.Equal("<>", ExpressionExtensions.GetSQLFromExpressionType(ExpressionType.NotEqual));
            // An operator type with no SQL mapping, such as Add, gives an empty string.
            Assert.Equal("", ExpressionExtensions.GetSQLFromExpressionType(ExpressionType.Add));
        }

        [Fact]
        public void CsvInGb2312AndEntitiesToTable()
        {
            var table = new DataTable();
            table.Columns.Add("名称");
            table.Columns.Add("Note");
            // The Note value holds quotes and a comma to exercise CSV quoting.
            table.Rows.Add("张三", "say \"hi\", ok");
            string file = Path.Combine(Path.GetTempPath(), "core-test.csv");
            DataTransferUtil.DataTableToCsv(file, table);
            // Every field is wrapped in quotes and inner quotes are doubled, and the file is read
            // back as GB2312.
            Assert.Equal(new[] { "\"名称\",\"Note\"", "\"张三\",\"say \"\"hi\"\", ok\"" },
                File.ReadAllLines(file, Encoding.GetEncoding("GB2312")));
            // A file name that does not end in .csv is rejected with an exception.
            Assert.Throws<Exception>(() => DataTransferUtil.DataTableToCsv(Path.ChangeExtension(file, "txt"), table));
            File.Delete(file);

            var entities = new List<CoreRow> { new CoreRow { Id = 7, Score = 3 } };
            // The map renames Score and Name; "None" matches no property and adds no column, and
            // Id is left out because the map does not list it.
            var mapped = DataTransferUtil.EntitiesToDataTable("M", entities, new Dictionary<string, string> { { "Score", "分数" }, { "Name", "名" }, { "None", "无" } });
            Assert.Equal(new[] { "分数", "名" }, mapped.Columns.Cast<DataColumn>().Select(v => v.ColumnName));
            // Values are stored as text: Score 3 becomes "3", and the null Name becomes an empty
            // string.
            Assert.Equal(new object[] { "3", "" }, mapped.Rows[0].ItemArray);

            // Without a map, only properties with ExcelColumn become columns, headed by the
            // attribute's text.
            var byAttribute = DataTransferUtil.EntitiesToDataTable("E", entities);
            Assert.Equal(new[] { "编号", "名称" }, byAttribute.Columns.Cast<DataColumn>().Select(v => v.ColumnName));
            Assert.Equal(new object[] { "7", "" }, byAttribute.Rows[0].ItemArray);
        }
    }
}
