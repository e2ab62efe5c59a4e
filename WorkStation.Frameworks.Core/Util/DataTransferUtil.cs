/*
 * Moves tabular data between DataTable or DataSet objects and CSV or Excel files, and turns entity
 * lists into DataTables with string columns. Every file method first calls CheckFile to match the
 * extension, and the writers call Exists, which deletes any file already at the path.
 * GetConnection picks an OLE DB connection string by extension, and reads run SELECT through an
 * adapter. Excel writes issue CREATE TABLE, fill an empty schema table from the new sheet, copy
 * rows into it and let adapter.Update run a generated positional INSERT for each row. CSV writing
 * skips OLE DB and writes quoted fields through a StreamWriter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;

namespace WorkStation.Frameworks.Core.Util
{
    public class DataTransferUtil
    {
        /// <summary>
        /// {0} receives the folder that holds the CSV file, not the file itself. The text driver
        /// treats the folder as the database and each file in it as a table, and HDR=YES takes the
        /// first line as column names.
        /// </summary>
        private static readonly string CSV_CONN_STRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties='Text;FMT=Delimited;HDR=YES;'";
        /// <summary>
        /// Used for paths ending in XLS. {0} is the full file path, and HDR=YES makes each sheet's
        /// first row the column names.
        /// </summary>
        private static readonly string EXCEL2003_CONN_STRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties='Excel 8.0;HDR=YES;'";
        /// <summary>
        /// Used for paths ending in XLSX, again with the full file path as {0}.
        /// </summary>
        private static readonly string EXCEL2007_CONN_STRING = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 12.0 Xml;HDR=YES;'";
        /// <summary>
        /// Only CheckFile reads this, to decide which extensions a call accepts.
        /// </summary>
        private enum FileType
        {
            Csv,
            Excel
        }

        /// <summary>
        /// 将Csv文件转换为DataTable
        /// </summary>
        /// <param name="fileName">文件名(绝对路径)</param>
        /// <returns></returns>
        public static DataTable CsvToDataTable(string fileName)
        {
            // Delegates with the DataSet table name fixed as "Result".
            return CsvToDataTable(fileName, "Result");
        }

        /// <summary>
        /// 将Csv文件转换为DataTable
        /// </summary>
        /// <param name="fileName">文件名(绝对路径)</param>
        /// <param name="tableName">DataTable对象的名称</param>
        /// <returns></returns>
        public static DataTable CsvToDataTable(string fileName, string tableName)
        {
            // Throws a plain Exception unless the path ends in CSV, compared in upper case.
            CheckFile(fileName, FileType.Csv);

            //连接字符串
            OleDbConnection conn = GetConnection(fileName);
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter adapter = new OleDbDataAdapter();
            //获取路径指定的文件名
            string strFileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
            //实例化一个数据集
            DataSet ds = new DataSet();
            conn.Open();
            cmd.Connection = conn;
            // The text driver names each table after its file. For C:\data\a.csv the connection
            // points at C:\data\ and the query becomes SELECT * FROM [a.csv].
            cmd.CommandText = "SELECT * FROM " + QuoteName(strFileName);
            adapter.SelectCommand = cmd;
            try
            {
                // Fill creates a table called tableName in the empty DataSet, so when a table
                // exists, Tables[0] is that table.
                adapter.Fill(ds, tableName);
                if (ds.Tables.Count > 0)
                {
                    foreach (DataColumn column in ds.Tables[0].Columns)
                    {
                        // Header cells may carry surrounding spaces; trimming lets callers look
                        // columns up by their bare names.
                        column.ColumnName = (column.ColumnName).Trim();
                    }

                    return ds.Tables[0];
                }
                else
                {
                    // Returns null, not an empty table, when Fill produced no table.
                    return null;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs whether Fill succeeded or threw, closing the connection and disposing the
                // command, the adapter and the connection.
                conn.Close();
                cmd.Dispose();
                adapter.Dispose();
                conn.Dispose();
            }
        }

        /// <summary>
        /// 将DataTable转换为Csv文件
        /// </summary>
        /// <param name="fileName">文件名(绝对路径)</param>
        /// <param name="sTable">数据表</param>
        public static void DataTableToCsv(string fileName, DataTable sTable)
        {
            CheckFile(fileName, FileType.Csv);

            // Deletes any existing file at the path before File.Create opens a new one.
            Exists(fileName);
            FileStream fileStream = File.Create(fileName);
            // Text is encoded as GB2312, so anything reading the file must decode it with the same
            // code page.
            StreamWriter sw = new StreamWriter(fileStream, Encoding.GetEncoding("GB2312"));

            // The header line is written before any data line, and both helpers quote every field.
            try
            {
                 //headers 
                WriteCsvHeader(sw, sTable.Columns.Cast<DataColumn>().ToList());
                //values 
                WriteCsvData(sw, sTable.Rows.Cast<DataRow>().ToList());
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The StreamWriter is flushed and closed before the FileStream so its buffered
                // text reaches the file first.
                sw.Flush();
                fileStream.Flush();
                sw.Close();
                fileStream.Close();
            }
        }

        /// <summary>
        /// 将DataSet转换为Excel文件
        /// </summary>
        /// <param name="fileName">文件名(绝对路径)</param>
        /// <param name="ds">数据集</param>
        public static void DataSetToExcel(string fileName, DataSet ds)
        {
            CheckFile(fileName, FileType.Excel);

            // Excel output always starts from a new file, because any existing one is deleted
            // here.
            Exists(fileName);
            OleDbConnection conn = GetConnection(fileName);
            conn.Open();
            try
            {
                // Each DataTable in the set becomes its own sheet, named after its TableName.
                foreach (DataTable dt in ds.Tables)
                {
                    // Numeric columns are created as Double and all others as Char. For example,
                    // table Orders with Id (Int32) and Name (string) gives CREATE TABLE [Orders]
                    // ([Id] Double ,[Name] Char ).
                    OleDbCommand createCmd = GetCreateTableCommand(conn, dt);
                    createCmd.ExecuteNonQuery();
                    // A sheet is addressed as its name plus $, so this selects the empty sheet
                    // just created. Fill gives schemaTable the sheet's columns and no rows.
                    OleDbDataAdapter adapter = new OleDbDataAdapter("SELECT * FROM " + QuoteName(dt.TableName + "$"), conn);
                    DataTable schemaTable = new DataTable();
                    adapter.Fill(schemaTable);
                    // The INSERT has one ? per column, bound by position to parameters whose
                    // source column is the column name, so Update can read each added row.
                    adapter.InsertCommand = GetInsertCommand(conn, dt);
                    foreach (DataRow row in dt.Rows)
                    {
                        // Values are copied by column name into new schemaTable rows. These rows
                        // are in the Added state, so Update sends one INSERT for each of them.
                        DataRow newRow = schemaTable.NewRow();
                        foreach (DataColumn column in dt.Columns)
                        {
                            newRow[column.ColumnName] = row[column.ColumnName];
                        }
                        schemaTable.Rows.Add(newRow);
                    }
                    adapter.Update(schemaTable);
                }
            }
            catch (Exception excep)
            {
                throw excep;
            }
            finally
            {
                // Closes the connection if it is still open, after success or failure alike.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 把实体集合转换为DataTable，根据实体类属性上的Column特性进行属性匹配获取
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="tableName"></param>
        /// <param name="entities"></param>
        /// <param name="columnReference"></param>
        /// <returns></returns>
        public static DataTable EntitiesToDataTable<TEntity>(string tableName, List<TEntity> entities, Dictionary<string, string> columnReference)
        {
            DataTable table = new DataTable(tableName);
            Type type = typeof(TEntity);

            //提取出待导出的属性列表
            List<System.Reflection.PropertyInfo> propertyInfos = new List<System.Reflection.PropertyInfo>();
            System.Reflection.PropertyInfo propertyInfo;
            // columnReference maps a property name to a column header. Keys that name no public
            // property of TEntity are skipped, and every column is typed string.
            foreach (var item in columnReference)
            {
                propertyInfo = type.GetProperty(item.Key);
                if (propertyInfo != null)
                {
                    // 确定DataTable的列
                    table.Columns.Add(new DataColumn(item.Value, typeof(string)));

                    propertyInfos.Add(propertyInfo);
                }
            }

            DataRow newRow;
            object value;
            foreach (var entity in entities)
            {
                newRow = table.NewRow();
                foreach (var prop in propertyInfos)
                {
                    value = prop.GetValue(entity, null);
                    // The header is found again through the property's name, which is the key it
                    // came from. Null values become "" and other values their ToString text. For
                    // example, {"Name": "Customer"} with Name = null stores "" under Customer.
                    newRow[columnReference[prop.Name]] = value == null ? "" : value.ToString();
                }

                table.Rows.Add(newRow);
            }

            return table;
        }

        /// <summary>
        /// 把实体集合转换为DataTable，根据实体类属性上的ExcelColumn特性进行属性匹配获取
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="tableName"></param>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static DataTable EntitiesToDataTable<TEntity>(string tableName, List<TEntity> entities)
        {
            DataTable table = new DataTable(tableName);
            Type type = typeof(TEntity);
            // 获取类型的自定义属性为ExcelColumn的属性
            List<System.Reflection.PropertyInfo> propertyInfos = type.GetProperties().Where(v => v.GetCustomAttributes(typeof(ExcelColumnAttribute), true).Count() != 0).ToList();

            string excelColumnName;
            foreach (var item in propertyInfos)
            {
                // The first ExcelColumnAttribute's ColumnName becomes the header. If two
                // properties share a ColumnName, Columns.Add throws DuplicateNameException.
                excelColumnName = (item.GetCustomAttributes(typeof(ExcelColumnAttribute), true).ToList()[0] as ExcelColumnAttribute).ColumnName;
                // 确定DataTable的列
                table.Columns.Add(new DataColumn(excelColumnName, typeof(string)));
            }

            DataRow newRow;
            object value;
            foreach (var entity in entities)
            {
                newRow = table.NewRow();
                foreach (var prop in propertyInfos)
                {
                    value = prop.GetValue(entity, null);
                    // 获取ExcelColumn特性中的ColumnName属性值
                    excelColumnName = (prop.GetCustomAttributes(typeof(ExcelColumnAttribute), true).ToList()[0] as ExcelColumnAttribute).ColumnName;
                    newRow[excelColumnName] = value == null ? "" : value.ToString();
                }

                table.Rows.Add(newRow);
            }

            return table;
        }

        /// <summary>
        /// 将DataTable转换为Excel文件
        /// </summary>
        /// <param name="fileName">文件名(绝对路径)</param>
        /// <param name="sTable">源数据表</param>
        public static void DataTableToExcel(string fileName, DataTable sTable)
        {
            CheckFile(fileName, FileType.Excel);
            
            Exists(fileName);
            OleDbConnection conn = GetConnection(fileName);
            conn.Open();
            try
            {
                // Follows the same steps as DataSetToExcel for a single table: create the sheet,
                // read its empty schema, copy the rows and let Update insert them.
                OleDbCommand createCmd = GetCreateTableCommand(conn, sTable);
                createCmd.ExecuteNonQuery();
                OleDbDataAdapter adapter = new OleDbDataAdapter("SELECT * FROM " + QuoteName(sTable.TableName + "$"), conn);
                DataTable schemaTable = new DataTable();
                adapter.Fill(schemaTable);
                adapter.InsertCommand = GetInsertCommand(conn, sTable);
                foreach (DataRow row in sTable.Rows)
                {
                    DataRow newRow = schemaTable.NewRow();
                    foreach (DataColumn column in sTable.Columns)
                    {
                        newRow[column.ColumnName] = row[column.ColumnName];
                    }
                    schemaTable.Rows.Add(newRow);
                }
                adapter.Update(schemaTable);
            }
            catch (Exception excep)
            {
                throw excep;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 将DataTable转换为Excel文件
        /// </summary>
        /// <param name="fileName">文件名(绝对路径)</param>
        /// <param name="sTable">源数据表</param>
        /// <param name="columnReference">给DataTable中字段命名为Excel字段名称</param>
        public static void DataTableToExcel(string fileName, DataTable sTable, Dictionary<string, string> columnReference)
        {
            CheckFile(fileName, FileType.Excel);

            Exists(fileName);
            OleDbConnection conn = GetConnection(fileName);
            conn.Open();
            try
            {
                // Only columns whose names are keys in columnReference are created, and they are
                // created under the mapped names. For example, {"Id": "Number"} on a table with
                // columns Id and Note creates a single sheet column, [Number].
                OleDbCommand createCmd = GetCreateTableCommand(conn, sTable, columnReference);
                createCmd.ExecuteNonQuery();
                OleDbDataAdapter adapter = new OleDbDataAdapter("SELECT * FROM " + QuoteName(sTable.TableName + "$"), conn);
                DataTable schemaTable = new DataTable();
                adapter.Fill(schemaTable);
                // The parameters use the mapped names as source columns, because schemaTable holds
                // the sheet's column names, not the DataTable's.
                adapter.InsertCommand = GetInsertCommand(conn, sTable, columnReference);
                foreach (DataRow row in sTable.Rows)
                {
                    DataRow newRow = schemaTable.NewRow();
                    foreach (DataColumn column in sTable.Columns)
                    {
                        // Columns without a mapping are left out of the copied row.
                        if (columnReference.ContainsKey(column.ColumnName))
                            newRow[columnReference[column.ColumnName]] = row[column.ColumnName];
                    }
                    schemaTable.Rows.Add(newRow);
                }
                adapter.Update(schemaTable);
            }
            catch (Exception excep)
            {
                throw excep;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 将Excel文件读取为数据集
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <returns></returns>
        public static DataSet ExcelToDataSet(string fileName)
        {
            CheckFile(fileName, FileType.Excel);

            OleDbConnection conn = GetConnection(fileName);
            conn.Open();
            // The Tables schema lists one row per sheet, with a TABLE_NAME such as Sheet1$.
            DataTable schemaTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            OleDbDataAdapter adapter = new OleDbDataAdapter();
            DataSet ds = new DataSet("Result");

            try
            {
                foreach (DataRow schemaRow in schemaTable.Rows)
                {
                    string sheet = schemaRow["TABLE_NAME"].ToString();
                    OleDbCommand select_cmd = conn.CreateCommand();
                    select_cmd.CommandText = "SELECT * FROM " + QuoteName(sheet);
                    select_cmd.Connection = conn;
                    // One adapter is reused for every sheet, getting a new SELECT command before
                    // each Fill.
                    adapter.SelectCommand = select_cmd;
                    // The DataSet table name has every $ removed, so Sheet1$ is filled into a
                    // table called Sheet1.
                    adapter.Fill(ds, sheet.Replace("$", ""));
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // The DataSet is returned after the connection is closed; the filled tables hold their
            // own copies of the rows.
            return ds;
        }

        /// <summary>
        /// 将CSV文件内容写入到流。
        /// </summary>
        /// <param name="writer">文本写入流</param>
        /// <param name="rows">数据行集合</param>
        private static void WriteCsvData(StreamWriter writer, List<DataRow> rows)
        {
            StringBuilder sb = new StringBuilder(string.Empty);

            foreach (DataRow row in rows)
            {
                foreach (DataColumn column in row.Table.Columns)
                {
                    // Each value is wrapped in quotes with inner quotes doubled and followed by a
                    // comma, so a"b becomes "a""b",.
                    sb.Append(string.Format("\"{0}\",", row[column].ToString().Replace("\"", "\"\"")));
                }
                // The final comma is replaced by CRLF, the line is written, and the builder is
                // cleared before the next row.
                sb = sb.Remove(sb.Length - 1, 1).Append("\r\n");
                writer.Write(sb.ToString());
                sb = sb.Remove(0, sb.Length);
            }
        }

        /// <summary>
        /// 将CSV文件头写入流。
        /// </summary>
        /// <param name="writer">文本写入流</param>
        /// <param name="columns">数据列集合</param>
        private static void WriteCsvHeader(StreamWriter writer, List<DataColumn> columns)
        {
            StringBuilder sb = new StringBuilder(string.Empty);

            foreach (DataColumn column in columns)
            {
                // Column names are quoted and escaped the same way as data values.
                sb.Append(string.Format("\"{0}\",", column.ColumnName.Replace("\"", "\"\"")));
            }
            sb = sb.Remove(sb.Length - 1, 1).Append("\r\n");
            writer.Write(sb.ToString());
        }

        /// <summary>
        /// 返回连接对象
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static OleDbConnection GetConnection(string fileName)
        {
            OleDbConnection conn = new OleDbConnection();

            // The three checks are independent but exclusive, since a name ending in XLSX does not
            // end in XLS. An extension that matches none leaves the connection string empty, which
            // CheckFile prevents in every caller of this method.
            if (fileName.ToUpper().EndsWith("CSV"))
            {
                // For CSV, only the folder part of the path, up to and including the last
                // backslash, goes into the connection string.
                conn.ConnectionString = string.Format(CSV_CONN_STRING, fileName.Substring(0, fileName.LastIndexOf("\\") + 1));
            }
            if (fileName.ToUpper().EndsWith("XLSX"))
            {
                conn.ConnectionString = string.Format(EXCEL2007_CONN_STRING, fileName);
            }
            if (fileName.ToUpper().EndsWith("XLS"))
            {
                conn.ConnectionString = string.Format(EXCEL2003_CONN_STRING, fileName);
            }

            return conn;
        }

        /// <summary>
        /// 返回插入指令
        /// </summary>
        /// <param name="OleCon">连接对象</param>
        /// <param name="dt">数据表</param>
        /// <returns></returns>
        private static OleDbCommand GetInsertCommand(OleDbConnection OleCon, DataTable dt)
        {
            OleDbCommand cmd = OleCon.CreateCommand();

            // For table Orders with columns Id and Name, this method builds INSERT INTO [Orders$]
            // ([Id] ,[Name] ) VALUES (?,?).
            cmd.CommandText = "INSERT INTO " + QuoteName(dt.TableName + "$") + " (";
            foreach (DataColumn column in dt.Columns)
            {
                cmd.CommandText += QuoteName(column.ColumnName) + " ";
                cmd.CommandText += ",";
            }
            // Substring drops the trailing comma before the column list is closed.
            cmd.CommandText = cmd.CommandText.Substring(0, cmd.CommandText.Length - 1) + ") VALUES (";

            foreach (DataColumn column in dt.Columns)
            {
                cmd.CommandText += "?,";
            }

            cmd.CommandText = cmd.CommandText.Substring(0, cmd.CommandText.Length - 1) + ")";

            foreach (DataColumn column in dt.Columns)
            {
                // OLE DB parameters are positional, so they must be added in the same order as the
                // ? marks. The source column tells Update which row column supplies each value.
                cmd.Parameters.Add("@" + column.ColumnName
                    , GetDataType(column.DataType)
                    , 0
                    , column.ColumnName);
            }

            return cmd;
        }

        /// <summary>
        /// 返回插入指令
        /// </summary>
        /// <param name="OleCon">连接对象</param>
        /// <param name="dt">数据表</param>
        /// <param name="columnReference">给数据表中字段命名为Excel中字段名称</param>
        /// <returns></returns>
        private static OleDbCommand GetInsertCommand(OleDbConnection OleCon, DataTable dt, Dictionary<string, string> columnReference)
        {
            OleDbCommand cmd = OleCon.CreateCommand();

            // Columns are filtered and renamed through columnReference in the same way for the
            // column list, the placeholders and the parameters, which keeps all three in step.
            cmd.CommandText = "INSERT INTO " + QuoteName(dt.TableName + "$") + " (";
            foreach (DataColumn column in dt.Columns)
            {
                if (columnReference.ContainsKey(column.ColumnName))
                {
                    cmd.CommandText += QuoteName(columnReference[column.ColumnName]) + " ";
                    cmd.CommandText += ",";
                }
            }
            cmd.CommandText = cmd.CommandText.Substring(0, cmd.CommandText.Length - 1) + ") VALUES (";

            foreach (DataColumn column in dt.Columns)
            {
                if (columnReference.ContainsKey(column.ColumnName))
                {
                    cmd.CommandText += "?,";
                }
            }

            cmd.CommandText = cmd.CommandText.Substring(0, cmd.CommandText.Length - 1) + ")";

            foreach (DataColumn column in dt.Columns)
            {
                if (columnReference.ContainsKey(column.ColumnName))
                {
                    // The source column is the mapped name, matching the sheet-named columns of
                    // the rows that Update reads.
                    cmd.Parameters.Add("@" + column.ColumnName
                        , GetDataType(column.DataType)
                        , 0
                        , columnReference[column.ColumnName]);
                }
            }
            return cmd;
        }

        /// <summary>
        /// 返回创建数据表指令
        /// </summary>
        /// <param name="OleCon">连接对象</param>
        /// <param name="dt">数据表</param>
        /// <returns></returns>
        private static OleDbCommand GetCreateTableCommand(OleDbConnection OleCon, DataTable dt)
        {
            OleDbCommand cmd = OleCon.CreateCommand();
            cmd.Connection = OleCon;
            // The sheet name has no $ here, unlike the name used in SELECT and INSERT.
            cmd.CommandText = "CREATE TABLE " + QuoteName(dt.TableName) + " (";
            foreach (DataColumn column in dt.Columns)
            {
                cmd.CommandText += QuoteName(column.ColumnName) + " " + GetDataType(column.DataType) + " ,";
            }
            // Drops the final comma and closes the column list.
            cmd.CommandText = cmd.CommandText.Substring(0, cmd.CommandText.Length - 1) + ")";

            return cmd;
        }

        /// <summary>
        /// 返回创建数据表指令
        /// </summary>
        /// <param name="OleCon">连接对象</param>
        /// <param name="dt">数据表</param>
        /// <param name="columnReference">给DataTable中字段命名为Excel字段名称</param>
        /// <returns></returns>
        private static OleDbCommand GetCreateTableCommand(OleDbConnection OleCon, DataTable dt, Dictionary<string, string> columnReference)
        {
            OleDbCommand cmd = OleCon.CreateCommand();
            cmd.Connection = OleCon;
            cmd.CommandText = "CREATE TABLE " + QuoteName(dt.TableName) + " (";
            foreach (DataColumn column in dt.Columns)
            {
                if (columnReference.ContainsKey(column.ColumnName))
                    cmd.CommandText += QuoteName(columnReference[column.ColumnName]) + " " + GetDataType(column.DataType) + " ,";
            }
            cmd.CommandText = cmd.CommandText.Substring(0, cmd.CommandText.Length - 1) + ")";

            return cmd;
        }

        /// <summary>
        /// 返回用方括号包围且去掉右方括号的名称，以便安全拼接到SQL语句中
        /// </summary>
        /// <param name="name">表名或字段名</param>
        /// <returns></returns>
        private static string QuoteName(string name)
        {
            // Brackets delimit the name, and any ] inside it is removed, so a]b becomes [ab].
            return "[" + name.Replace("]", "") + "]";
        }

        /// <summary>
        /// 根据DataColumn类型返回OleDbType类型
        /// </summary>
        /// <param name="type">DataColumn的数据类型</param>
        /// <returns></returns>
        private static OleDbType GetDataType(Type type)
        {
            OleDbType oleType = OleDbType.Char;
            // Matches on the simple type name: Int32, Double and Decimal map to Double. Every
            // other type, such as Int64 or DateTime, falls back to Char.
            switch (type.Name)
            {
                case "Int32":
                case "Double":
                case "Decimal":
                    oleType = OleDbType.Double;
                    break;
            }

            return oleType;
        }

        /// <summary>
        /// 检测文件类型是否与指定文件类型相同
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileType"></param>
        private static void CheckFile(string fileName, FileType fileType)
        {
            switch (fileType)
            {
                case FileType.Csv:
                    // The comparison is done in upper case, so a path ending in .Csv is accepted.
                    if (!fileName.ToUpper().EndsWith("CSV"))
                    {
                        throw new Exception("该文件不是CSV文件格式。");
                    }
                    break;
                case FileType.Excel:
                    // Accepts paths ending in XLSX or XLS, in any letter case.
                    if (!fileName.ToUpper().EndsWith("XLSX") && !fileName.ToUpper().EndsWith("XLS"))
                    {
                        throw new Exception("该文件不是Excel格式文件。");
                    }
                    break;
            }
        }

        /// <summary>
        /// 当前文件是否存在
        /// </summary>
        /// <param name="fileName"></param>
        private static void Exists(string fileName)
        {
            // Deletes the file when it is present and does nothing when it is absent.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
    }
}
