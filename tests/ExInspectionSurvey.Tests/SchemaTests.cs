/*
 * Checks the shipped schema three ways, each in its own TempDatabase. Applying it twice must keep
 * rows and give the expected table count. Every SQL string in the program's src folder must
 * compile against it. Rows written as the program writes them must read back in the types its
 * readers cast to. The second test parses the source with Roslyn, rebuilds each string with Text
 * and compiles it with SQLite's EXPLAIN without running it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExInspectionSurveyApp;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Xunit;

namespace ExInspectionSurvey.Tests
{
    [Collection("Database")]
    public class SchemaTests
    {
        [Fact]
        public void CreatesEveryTableOnAFreshDatabaseAndKeepsRowsWhenAppliedAgain()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                // A row written between the two applies must survive the second one, so applying
                // the schema to an existing database leaves its data in place.
                TempDatabase.Run("INSERT INTO Login (UserName, Password, Id) VALUES (?, ?, ?)", "ann", "pw", "u-1");
                db.ApplySchema();

                // sqlite_sequence is left out because SQLite creates it itself for AUTOINCREMENT
                // tables; 33 is the schema's table count, so adding or removing a table changes
                // it.
                var tables = DataAccess.GetDataTable("SELECT name FROM sqlite_master WHERE type='table' AND name <> 'sqlite_sequence'");
                Assert.Equal(33, tables.Rows.Count);
                Assert.Equal("u-1", DataAccess.GetDataTable("SELECT Id FROM Login").Rows[0]["Id"]);
            }
        }

        /// <summary>
        /// Collects the SQL of src/**/*.cs: every string expression (literals, interpolations and
        /// their + chains, with code parts as 1 and parameters as NULL) that reads as a statement,
        /// and has SQLite compile it (EXPLAIN) against the schema. Statements whose table name is
        /// built at run time can't be checked here.
        /// </summary>
        [Fact]
        public void EverySqlStatementInSrcCompilesAgainstTheSchema()
        {
            string src = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(src, "src", "ExInspectionSurvey.csproj"))) src = Path.GetDirectoryName(src);
            var statements = Directory.GetFiles(Path.Combine(src, "src"), "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar))
                .SelectMany(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f)).GetRoot().DescendantNodes().OfType<ExpressionSyntax>()
                    .Where(e => !e.Parent.IsKind(SyntaxKind.AddExpression) && (e is InterpolatedStringExpressionSyntax
                        || e.IsKind(SyntaxKind.StringLiteralExpression) || e.IsKind(SyntaxKind.AddExpression)))
                    .Select(e => (Where: Path.GetFileName(f) + ":" + (e.GetLocation().GetLineSpan().StartLinePosition.Line + 1), Sql: Text(e))))
                .Where(s => Regex.IsMatch(s.Sql, @"^\s*(SELECT|INSERT|UPDATE|DELETE)\b[\s\S]*\b(FROM|INTO|SET)\b", RegexOptions.IgnoreCase)
                    && !Regex.IsMatch(s.Sql, @"\b(FROM|INTO|UPDATE)\s*\[?\u0001", RegexOptions.IgnoreCase))
                .ToList();

            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                var failures = new List<string>();
                foreach (var (where, sql) in statements)
                {
                    // Each placeholder becomes the literal 1 and each @name parameter becomes
                    // NULL, so "SELECT ClientName FROM Clients WHERE ClientID=@id" runs as
                    // "EXPLAIN SELECT ClientName FROM Clients WHERE ClientID=NULL". An unknown
                    // table or column throws SQLiteException, which is recorded with its label on
                    // one line.
                    try { DataAccess.GetDataTable("EXPLAIN " + Regex.Replace(sql.Replace('\u0001', '1'), @"@\w+", "NULL")); }
                    catch (SQLiteException e) { failures.Add(where + ": " + Regex.Replace(e.Message + " in " + sql, @"\s+", " ")); }
                }
                Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
                // Every schema table must appear as a whole word in some collected statement.
                // Statements with a run-time table name were dropped above, so they can't count
                // for a table.
                foreach (DataRow table in DataAccess.GetDataTable("SELECT name FROM sqlite_master WHERE type='table' AND name <> 'sqlite_sequence'").Rows)
                    Assert.Contains(statements, s => Regex.IsMatch(s.Sql, @"\b" + table["name"] + @"\b", RegexOptions.IgnoreCase));
            }
        }

        static string Text(ExpressionSyntax e)
        {
            switch (e)
            {
                case LiteralExpressionSyntax l when l.IsKind(SyntaxKind.StringLiteralExpression): return l.Token.ValueText;
                case InterpolatedStringExpressionSyntax i: return string.Concat(i.Contents.Select(c => c is InterpolatedStringTextSyntax t ? t.TextToken.ValueText : "\u0001"));
                case BinaryExpressionSyntax b when b.IsKind(SyntaxKind.AddExpression): return Text(b.Left) + Text(b.Right);
                case ParenthesizedExpressionSyntax p: return Text(p.Expression);
                default: return "\u0001";
            }
        }

        /// <summary>
        /// The windows cast what they read from these columns; rows are written as the fetch and
        /// login write them.
        /// </summary>
        [Fact]
        public void ColumnsReadBackAsTheTypesTheWindowsCastThemTo()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                TempDatabase.Run("INSERT INTO Clients (ClientID, ClientName) VALUES (?, ?)", "12", "Acme");
                // JobNo is later unboxed with a direct (int) cast, which throws unless the
                // DataTable cell holds exactly an Int32; the Convert calls below accept any
                // numeric type.
                TempDatabase.Run("INSERT INTO JobInfo (JobNo, JobNumber, RigID, InspectionDate, CreatedOn, Client) VALUES (?, ?, ?, ?, ?, ?)", 5, "J-5", 2, "", "", "Acme");
                TempDatabase.Run("INSERT INTO CorrectiveActionStatus (Id, Name, CreatedOn) VALUES (?, ?, ?)", 3, "Open", DateTime.Now);
                TempDatabase.Run("INSERT INTO ExInternalRigLocations (Id, Name, CreatedOn) VALUES (?, ?, ?)", 4, "Deck", DateTime.Now);
                // Id is not written here, yet this first row must read back an Id of 1.
                TempDatabase.Run("INSERT INTO Corrective_Actions (CarID, SyncId, IsDeleted) VALUES (?, ?, ?)", 0, "1", false);
                TempDatabase.Run("INSERT INTO ExItemInspections (SyncId, JobNo, AddedFromMobile, CreatedOn) VALUES (?, ?, ?, ?)", "1", 5, true, DateTime.Now);

                Assert.Equal(1, DataAccess.DataChecker("SELECT ClientName FROM Clients WHERE ClientID=12"));
                Assert.Equal(5, (int)DataAccess.GetDataTable("Select * from JobInfo Where Client='Acme' and RigID=2").Rows[0]["JobNo"]);
                Assert.Equal(3, (int)DataAccess.GetDataTable("Select * from CorrectiveActionStatus").Rows[0]["Id"]);
                Assert.Equal(4, (int)DataAccess.GetDataTable("Select * from ExInternalRigLocations").Rows[0]["Id"]);
                var action = DataAccess.GetDataTable("SELECT * FROM Corrective_Actions").Rows[0];
                Assert.Equal((1, false), (Convert.ToInt32(action["Id"]), Convert.ToBoolean(action["IsDeleted"])));
                var item = DataAccess.GetDataTable("SELECT * FROM ExItemInspections").Rows[0];
                Assert.Equal((true, 5), (Convert.ToBoolean(item["AddedFromMobile"]), Convert.ToInt32(item["JobNo"])));
            }
        }
    }
}
