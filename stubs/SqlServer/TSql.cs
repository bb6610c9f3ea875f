// The T-SQL side of the stand-in: splits a batch into statements, rewrites each one just enough for SQLite,
// keeps stored procedures, and runs everything on the SQLite file through Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public enum ColumnKind { TinyInt, SmallInt, Int, BigInt, Decimal, Float, DateTime, Bit, Guid, String, Binary }

    public sealed class ResultColumn
    {
        public string Name;
        public ColumnKind Kind;
        public byte Precision;
        public byte Scale;
    }

    // One statement's answer: either a result set (Columns and Rows) or a count of rows changed (-1 when none applies).
    public sealed class ResultSet
    {
        public List<ResultColumn> Columns;
        public List<object[]> Rows;
        public long RowsAffected = -1;
    }

    public sealed class Outcome
    {
        public List<ResultSet> Results = new List<ResultSet>();
        public string Error;
    }

    sealed class Procedure
    {
        public string Name;
        public string ParamsText;
        public string BodyText;
        public List<ProcParam> Params;
    }

    sealed class ProcParam
    {
        public string Name;
        public string Type;
        public string Default;
    }

    // Holds what all connections share: the SQLite file, the stored procedures, and the lock that runs one request at a time.
    public sealed class Database
    {
        readonly string connectionString;
        internal readonly object Gate = new object();
        internal readonly Dictionary<string, Procedure> Procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);

        public Database(string dbFile, string schemaFile)
        {
            bool isNew = !File.Exists(dbFile);
            connectionString = new SqliteConnectionStringBuilder { DataSource = dbFile, Pooling = false, DefaultTimeout = 30 }.ToString();
            using (var session = OpenSession())
            {
                session.Execute("CREATE TABLE IF NOT EXISTS __procs(name TEXT PRIMARY KEY, params TEXT, body TEXT)");
                session.LoadProcedures();
                if (!isNew || !File.Exists(schemaFile))
                    return;
                int number = 0;
                foreach (string batch in SplitOnGo(File.ReadAllText(schemaFile)))
                {
                    number++;
                    Outcome outcome = session.RunBatch(batch, null);
                    if (outcome.Error != null)
                    {
                        session.Dispose();
                        File.Delete(dbFile);
                        throw new InvalidOperationException($"{schemaFile}, batch {number}: {outcome.Error}");
                    }
                }
                Console.WriteLine($"created {dbFile} from {schemaFile} ({number} batches)");
            }
        }

        public Session OpenSession()
        {
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            Functions.Register(connection);
            return new Session(this, connection);
        }

        static IEnumerable<string> SplitOnGo(string text)
        {
            var batch = new StringBuilder();
            foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
            {
                string trimmed = line.Trim().TrimEnd(';').Trim();
                if (trimmed.Equals("GO", StringComparison.OrdinalIgnoreCase))
                {
                    if (batch.ToString().Trim().Length > 0) yield return batch.ToString();
                    batch.Clear();
                }
                else
                    batch.Append(line).Append('\n');
            }
            if (batch.ToString().Trim().Length > 0) yield return batch.ToString();
        }
    }

    // One client connection's SQLite connection and the code that runs batches and procedures on it.
    public sealed class Session : IDisposable
    {
        sealed class ReturnSignal : Exception { }

        sealed class Scope
        {
            public readonly Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            public readonly List<ResultSet> Results;
            public Scope(List<ResultSet> results) { Results = results; }
        }

        readonly Database db;
        readonly SqliteConnection connection;

        internal Session(Database db, SqliteConnection connection)
        {
            this.db = db;
            this.connection = connection;
        }

        public void Dispose() => connection.Dispose();

        // Runs a T-SQL batch; variables (names with @) are the values of sp_executesql's parameters, or null.
        public Outcome RunBatch(string sql, IDictionary<string, object> variables)
        {
            var outcome = new Outcome();
            lock (db.Gate)
            {
                // Any exception ends the whole batch, and the results of earlier statements stay
                // in Results. SQL Server goes on with the next statement after a
                // statement-terminating error such as a constraint violation.
                try
                {
                    var scope = new Scope(outcome.Results);
                    if (variables != null)
                        foreach (var pair in variables) scope.Vars[Param(pair.Key)] = pair.Value;
                    Run(new Parser(sql).ParseAll(), scope);
                }
                catch (ReturnSignal) { }
                catch (Exception e) { outcome.Error = Message(e); }
            }
            return outcome;
        }

        // Runs a stored procedure called by RPC; args are (name or null, value) in call order.
        public Outcome RunProcedure(string name, List<KeyValuePair<string, object>> args)
        {
            var outcome = new Outcome();
            lock (db.Gate)
            {
                try { CallProcedure(name, args, outcome.Results); }
                catch (Exception e) { outcome.Error = Message(e); }
            }
            return outcome;
        }

        // SQLite's messages come as "SQLite Error 1: 'no such table: x'."; the client gets the part in quotes.
        static string Message(Exception e)
        {
            string prefix = e is SqliteException s ? "SQLite Error " + s.SqliteErrorCode + ": '" : null;
            if (prefix == null || !e.Message.StartsWith(prefix) || !e.Message.EndsWith("'.")) return e.Message;
            return e.Message.Substring(prefix.Length, e.Message.Length - prefix.Length - 2);
        }

        internal void Execute(string sql)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        internal void LoadProcedures()
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT name, params, body FROM __procs";
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var proc = new Procedure { Name = reader.GetString(0), ParamsText = reader.GetString(1), BodyText = reader.GetString(2) };
                        proc.Params = Parser.ParseParams(proc.ParamsText);
                        db.Procedures[proc.Name] = proc;
                    }
            }
        }

        void Run(List<Stmt> statements, Scope scope)
        {
            foreach (Stmt statement in statements)
                Run(statement, scope);
        }

        void Run(Stmt statement, Scope scope)
        {
            switch (statement)
            {
                case Block block:
                    Run(block.Body, scope);
                    break;
                case IfStmt conditional:
                    object value = Evaluate(new[] { Token.Raw("CASE WHEN") }.Concat(conditional.Condition).Concat(new[] { Token.Raw("THEN 1 ELSE 0 END") }).ToList(), scope);
                    if (Convert.ToInt64(value) == 1) Run(conditional.Then, scope);
                    else if (conditional.Else != null) Run(conditional.Else, scope);
                    break;
                case ProcDef definition:
                    DefineProcedure(definition);
                    break;
                case Simple simple:
                    RunSimple(simple.Tokens, scope);
                    break;
            }
        }

        void RunSimple(List<Token> t, Scope scope)
        {
            switch (t[0].Upper)
            {
                case "SET":
                    if (t.Count > 2 && t[1].Kind == TokenKind.Variable && t[2].IsSymbol("="))
                        Assign(scope, t[1].Text, t.GetRange(3, t.Count - 3));
                    return; // SET NOCOUNT ON and other options are ignored
                case "DECLARE":
                    foreach (List<Token> part in Parser.SplitOnCommas(t, 1, t.Count))
                    {
                        if (part.Count == 0 || part[0].Kind != TokenKind.Variable) throw new InvalidOperationException("DECLARE: expected a @variable");
                        int equals = part.FindIndex(x => x.IsSymbol("="));
                        if (part.Count > 1 && part[1].Is("TABLE") || part.Count > 2 && part[1].Is("AS") && part[2].Is("TABLE"))
                            throw new NotSupportedException("table variables are not supported by the stand-in");
                        // The declared type is never looked at. The variable takes whatever value
                        // Assign evaluates. SQL Server converts an assigned value to the declared
                        // type, so DECLARE @x INT = 2.7 holds 2 there but 2.7 here.
                        scope.Vars[Param(part[0].Text)] = null;
                        if (equals > 0) Assign(scope, part[0].Text, part.GetRange(equals + 1, part.Count - equals - 1));
                    }
                    return;
                // The text is neither evaluated nor sent. SQL Server sends PRINT's text to the
                // client as an informational message.
                case "PRINT":
                    return;
                case "RETURN":
                    // Any value after RETURN is dropped, and callers only stop running the body.
                    // In SQL Server, RETURN n inside a procedure sets the procedure's return
                    // status to n.
                    throw new ReturnSignal();
                case "EXEC":
                case "EXECUTE":
                    RunExec(t, scope);
                    return;
                case "DROP":
                    if (t.Count > 2 && (t[1].Is("PROC") || t[1].Is("PROCEDURE")))
                    {
                        bool ifExists = t[2].Is("IF");
                        string name = Parser.LastNamePart(t, ifExists ? 4 : 2, out _);
                        if (!db.Procedures.Remove(name) && !ifExists)
                            throw new InvalidOperationException($"Cannot drop the procedure '{name}', because it does not exist.");
                        RunCommand("DELETE FROM __procs WHERE name = @name COLLATE NOCASE", new Dictionary<string, object> { ["@name"] = name });
                        return;
                    }
                    break;
                // This becomes a plain SQLite BEGIN, with no transaction count. A second BEGIN
                // TRAN before COMMIT fails in SQLite, where SQL Server nests it and raises
                // @@TRANCOUNT.
                case "BEGIN": // BEGIN TRAN[SACTION]
                    RunCommand("BEGIN", null);
                    return;
                case "COMMIT":
                case "ROLLBACK":
                    RunCommand(t[0].Upper, null);
                    return;
                case "SELECT" when t.Count > 2 && t[1].Kind == TokenKind.Variable && t[2].IsSymbol("="):
                    SelectIntoVariables(t, scope);
                    return;
                case "TRUNCATE":
                    t = new[] { Token.Raw("DELETE FROM") }.Concat(t.Skip(2)).ToList();
                    break;
            }
            bool counts = t[0].Is("INSERT") || t[0].Is("UPDATE") || t[0].Is("DELETE");
            var parameters = new Dictionary<string, object>();
            string sql = Translate(t, scope, parameters);
            ResultSet result = RunCommand(sql, parameters);
            if (result.Columns == null && !counts) result.RowsAffected = -1;
            scope.Results.Add(result);
            if (t[0].Is("CREATE") && t.Count > 2 && t[1].Is("TABLE"))
                KeepDatesInOneForm(Parser.LastNamePart(t, t[2].Is("IF") ? 5 : 2, out _));
        }

        // SQL Server stores the date that a DATETIME column's text names, in whatever form it came (literal or string
        // parameter): triggers keep such a table's date columns in the one form 'yyyy-MM-dd HH:mm:ss', so that they compare.
        void KeepDatesInOneForm(string table)
        {
            var dates = RunCommand("SELECT name, type FROM pragma_table_info(@table)", new Dictionary<string, object> { ["@table"] = table }).Rows
                .Where(row => Values.KindOf(row[1] as string)?.Kind == ColumnKind.DateTime).Select(row => "\"" + row[0] + "\"").ToList();
            if (dates.Count == 0) return;
            string set = string.Join(", ", dates.Select(c => c + " = SQLSERVER_DATETIME(" + c + ")"));
            foreach (string change in new[] { "INSERT", "UPDATE" })
                RunCommand($"CREATE TRIGGER \"{table}_dates_{change}\" AFTER {change} ON \"{table}\" BEGIN UPDATE \"{table}\" SET {set} WHERE rowid = NEW.rowid; END", null);
        }

        void Assign(Scope scope, string variable, List<Token> expression)
        {
            if (!scope.Vars.ContainsKey(Param(variable)))
                throw new InvalidOperationException($"Must declare the scalar variable \"{variable}\".");
            scope.Vars[Param(variable)] = Evaluate(expression, scope);
        }

        // SELECT @a = x, @b = y FROM ...: runs SELECT x, y FROM ... and keeps the last row's values.
        void SelectIntoVariables(List<Token> t, Scope scope)
        {
            int end = 1, depth = 0;
            for (; end < t.Count && !(depth == 0 && (t[end].Is("FROM") || t[end].Is("WHERE") || t[end].Is("ORDER"))); end++)
            {
                if (t[end].IsSymbol("(")) depth++;
                else if (t[end].IsSymbol(")")) depth--;
            }
            var targets = new List<string>();
            var select = new List<Token> { t[0] };
            foreach (List<Token> item in Parser.SplitOnCommas(t, 1, end))
            {
                if (item.Count < 3 || item[0].Kind != TokenKind.Variable || !item[1].IsSymbol("="))
                    throw new InvalidOperationException("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                if (!scope.Vars.ContainsKey(Param(item[0].Text)))
                    throw new InvalidOperationException($"Must declare the scalar variable \"{item[0].Text}\".");
                targets.Add(Param(item[0].Text));
                if (select.Count > 1) select.Add(Token.Raw(",", false));
                select.AddRange(item.Skip(2));
            }
            select.AddRange(t.Skip(end));
            var parameters = new Dictionary<string, object>();
            ResultSet result = RunCommand(Translate(select, scope, parameters), parameters);
            if (result.Rows.Count == 0) return;
            for (int k = 0; k < targets.Count; k++) scope.Vars[targets[k]] = result.Rows[result.Rows.Count - 1][k];
        }

        object Evaluate(List<Token> expression, Scope scope)
        {
            var parameters = new Dictionary<string, object>();
            string sql = "SELECT " + Translate(expression, scope, parameters);
            ResultSet result = RunCommand(sql, parameters);
            return result.Rows.Count == 0 ? null : result.Rows[0][0];
        }

        // EXEC name @p = v, ... | EXEC name v, ... | EXEC ('sql') | EXEC sp_executesql N'sql', N'decl', @p = v
        void RunExec(List<Token> t, Scope scope)
        {
            int i = 1;
            if (t.Count > 1 && t[1].IsSymbol("("))
            {
                object text = Evaluate(t.GetRange(1, t.Count - 1), scope);
                Run(new Parser(Convert.ToString(text, CultureInfo.InvariantCulture)).ParseAll(), new Scope(scope.Results));
                return;
            }
            if (t.Count > 2 && t[1].Kind == TokenKind.Variable && t[2].IsSymbol("=")) i = 3; // EXEC @ret = name: the return status is not kept
            string name = Parser.LastNamePart(t, i, out int end);
            var args = new List<KeyValuePair<string, object>>();
            foreach (List<Token> part in Parser.SplitOnCommas(t, end, t.Count))
            {
                // OUTPUT and OUT are removed, and no value is ever copied back to the caller's
                // variable. SQL Server writes an OUTPUT parameter's final value back into the
                // variable passed for it.
                var arg = part.Where(x => !x.Is("OUTPUT") && !x.Is("OUT")).ToList();
                string argName = null;
                if (arg.Count > 2 && arg[0].Kind == TokenKind.Variable && arg[1].IsSymbol("="))
                {
                    argName = arg[0].Text;
                    arg = arg.GetRange(2, arg.Count - 2);
                }
                object value = arg.Count == 1 && arg[0].Kind == TokenKind.Word && !arg[0].Is("NULL") ? arg[0].Text : Evaluate(arg, scope);
                args.Add(new KeyValuePair<string, object>(argName, value));
            }
            CallProcedure(name, args, scope.Results);
        }

        void CallProcedure(string name, List<KeyValuePair<string, object>> args, List<ResultSet> results)
        {
            name = Parser.Unqualify(name);
            var scope = new Scope(results);
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                if (args.Count == 0) throw new InvalidOperationException("sp_executesql expects the parameter '@statement'.");
                foreach (var arg in args.Skip(2))
                    scope.Vars[Param(arg.Key)] = arg.Value;
                try { Run(new Parser(Convert.ToString(args[0].Value, CultureInfo.InvariantCulture)).ParseAll(), scope); }
                catch (ReturnSignal) { }
                return;
            }
            if (!db.Procedures.TryGetValue(name, out Procedure proc))
                throw new InvalidOperationException($"Could not find stored procedure '{name}'.");
            for (int k = 0; k < proc.Params.Count; k++)
            {
                ProcParam p = proc.Params[k];
                int given = args.FindIndex(a => a.Key != null && Param(a.Key).Equals(Param(p.Name), StringComparison.OrdinalIgnoreCase));
                if (given < 0 && k < args.Count && args[k].Key == null) given = k;
                object value;
                if (given >= 0) value = args[given].Value;
                else if (p.Default != null) value = Evaluate(new Lexer(p.Default).Tokens, scope);
                else throw new InvalidOperationException($"Procedure or function '{name}' expects parameter '{p.Name}', which was not supplied.");
                scope.Vars[Param(p.Name)] = Values.Coerce(value, p.Type);
            }
            try { Run(new Parser(proc.BodyText).ParseAll(), scope); }
            catch (ReturnSignal) { }
        }

        void DefineProcedure(ProcDef definition)
        {
            var proc = new Procedure { Name = definition.Name, ParamsText = definition.ParamsText, BodyText = definition.BodyText, Params = Parser.ParseParams(definition.ParamsText) };
            if (definition.CreateOnly && db.Procedures.ContainsKey(proc.Name))
                throw new InvalidOperationException($"There is already an object named '{proc.Name}' in the database.");
            RunCommand("INSERT OR REPLACE INTO __procs(name, params, body) VALUES(@name, @params, @body)",
                new Dictionary<string, object> { ["@name"] = proc.Name, ["@params"] = proc.ParamsText, ["@body"] = proc.BodyText });
            db.Procedures[proc.Name] = proc;
        }

        static string Param(string name) => name.StartsWith("@") ? name.ToLowerInvariant() : "@" + name.ToLowerInvariant();

        // Rewrites a statement's tokens into SQLite's SQL; the @variables it uses go into parameters.
        string Translate(List<Token> tokens, Scope scope, Dictionary<string, object> parameters)
        {
            // Among the rewrites below, a + becomes || only when a string literal stands beside
            // it. Elsewhere SQLite's + adds numerically. SQL Server concatenates when both sides
            // are character values, such as two string columns or variables.
            var r = new List<Token>(tokens);
            for (int k = 0; k < r.Count; k++)
            {
                Token tok = r[k];
                Token next = k + 1 < r.Count ? r[k + 1] : null;
                if (tok.IsName("dbo") && next != null && next.IsSymbol("."))
                {
                    Remove(r, k, 2);
                    k--;
                }
                else if (tok.Is("WITH") && k + 3 < r.Count && next.IsSymbol("(") && r[k + 2].Is("NOLOCK") && r[k + 3].IsSymbol(")"))
                {
                    Remove(r, k, 4);
                    k--;
                }
                else if (tok.Is("CLUSTERED") || tok.Is("NONCLUSTERED") || tok.Is("ON") && next != null && next.IsName("PRIMARY") && (k + 2 == r.Count || !r[k + 2].Is("KEY")))
                {
                    Remove(r, k, tok.Is("ON") ? 2 : 1);
                    k--;
                }
                else if (tok.Is("MAX") && k > 0 && r[k - 1].IsSymbol("(") && next != null && next.IsSymbol(")"))
                {
                    Remove(r, k - 1, 3); // nvarchar(max) -> nvarchar
                    k -= 2;
                }
                else if (tok.Kind == TokenKind.Quoted && (r[0].Is("CREATE") || r[0].Is("ALTER")) && Values.KindOf(Parser.Unquote(tok.Text)) != null)
                    r[k] = Token.Raw(Parser.Unquote(tok.Text), tok.SpaceBefore); // [decimal](18, 2) -> decimal(18, 2): SQLite keeps the type text
                else if (tok.Kind == TokenKind.Variable)
                {
                    // last_insert_rowid() is the rowid of the connection's last insert into any
                    // rowid table, or 0 when none happened. SQL Server's @@IDENTITY is NULL when
                    // no identity value was made. changes() counts only rows changed by INSERT,
                    // UPDATE or DELETE, while SQL Server's @@ROWCOUNT also counts the rows a
                    // SELECT returned.
                    if (tok.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) r[k] = Token.Raw("last_insert_rowid()", tok.SpaceBefore);
                    else if (tok.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) r[k] = Token.Raw("changes()", tok.SpaceBefore);
                    else if (!tok.Text.StartsWith("@@"))
                    {
                        string name = Param(tok.Text);
                        if (!scope.Vars.TryGetValue(name, out object value))
                            throw new InvalidOperationException($"Must declare the scalar variable \"{tok.Text}\".");
                        parameters[name] = value;
                        r[k] = Token.Raw(name, tok.SpaceBefore);
                    }
                }
                else if (tok.IsSymbol("+") && (k > 0 && r[k - 1].Kind == TokenKind.String || next != null && next.Kind == TokenKind.String))
                    r[k] = Token.Raw("||", tok.SpaceBefore);
                else if (tok.Is("SELECT"))
                    MoveTopToLimit(r, k);
                else if (tok.Kind == TokenKind.Word && next != null && next.IsSymbol("("))
                {
                    if (RewriteCall(r, k, tok.Upper)) k--;
                }
            }
            var sql = new StringBuilder();
            Token previous = null;
            foreach (Token tok in r)
            {
                if (previous != null && (tok.SpaceBefore || previous.IsWordLike && tok.IsWordLike)) sql.Append(' ');
                sql.Append(tok.Text);
                previous = tok;
            }
            return sql.ToString();
        }

        // Rewrites the call of function at k; true when the token at k was removed.
        bool RewriteCall(List<Token> r, int k, string function)
        {
            int close = Parser.Closing(r, k + 1);
            switch (function)
            {
                case "ISNULL":
                    r[k] = Token.Raw("IFNULL", r[k].SpaceBefore);
                    break;
                // SQLite's datetime() gives text with whole seconds. SQL Server's GETDATE has
                // about millisecond precision and SYSDATETIME 100-nanosecond precision, so those
                // fractions are always zero here. GETUTCDATE below has the same limit.
                case "GETDATE":
                case "SYSDATETIME":
                    r[k] = Token.Raw("(datetime('now','localtime'))", r[k].SpaceBefore);
                    r.RemoveRange(k + 1, close - k);
                    break;
                case "GETUTCDATE":
                    r[k] = Token.Raw("(datetime('now'))", r[k].SpaceBefore);
                    r.RemoveRange(k + 1, close - k);
                    break;
                // This becomes last_insert_rowid(), which gives the last insert into any table on
                // the connection, or 0 when none happened. SQL Server's SCOPE_IDENTITY gives NULL
                // when no identity value was made in the current scope.
                case "SCOPE_IDENTITY":
                    r[k] = Token.Raw("last_insert_rowid", r[k].SpaceBefore);
                    break;
                case "DATEADD":
                case "DATEDIFF":
                case "DATEPART":
                case "DATENAME":
                    if (r[k + 2].Kind == TokenKind.Word && r[k + 3].IsSymbol(","))
                        r[k + 2] = Token.Raw("'" + r[k + 2].Text + "'");
                    break;
                case "CONVERT": // CONVERT(type, value[, style]) -> CONVERT('type', value[, style])
                {
                    int comma = r.FindIndex(k + 2, x => x.IsSymbol(","));
                    if (comma < 0 || comma > close) break;
                    string type = string.Concat(r.GetRange(k + 2, comma - k - 2).Select(x => x.Text));
                    r.RemoveRange(k + 2, comma - k - 2);
                    r.Insert(k + 2, Token.Raw("'" + type + "'"));
                    break;
                }
                case "CAST": // CAST(value AS type) -> CONVERT('type', value)
                {
                    int depth = 0, asAt = -1;
                    for (int j = k + 1; j < close; j++)
                    {
                        if (r[j].IsSymbol("(")) depth++;
                        else if (r[j].IsSymbol(")")) depth--;
                        else if (depth == 1 && r[j].Is("AS")) asAt = j;
                    }
                    if (asAt < 0) break;
                    string type = string.Concat(r.GetRange(asAt + 1, close - asAt - 1).Select(x => x.Text));
                    r.RemoveRange(asAt, close - asAt);
                    r[k] = Token.Raw("CONVERT", r[k].SpaceBefore);
                    r.InsertRange(k + 2, new[] { Token.Raw("'" + type + "'"), Token.Raw(",") });
                    break;
                }
                case "OBJECT_ID": // resolved here to a number or NULL
                {
                    var args = r.GetRange(k + 2, close - k - 2).Where(x => x.Kind == TokenKind.String).Select(x => x.StringValue).ToList();
                    object id = args.Count == 0 ? null : ObjectId(args[0], args.Count > 1 ? args[1] : null);
                    r[k] = Token.Raw(id == null ? "NULL" : Convert.ToString(id, CultureInfo.InvariantCulture), r[k].SpaceBefore);
                    r.RemoveRange(k + 1, close - k);
                    break;
                }
                case "IDENTITY": // col INT IDENTITY(1,1) PRIMARY KEY -> col INTEGER PRIMARY KEY (SQLite's rowid numbering)
                {
                    // The seed and increment are dropped. Numbering falls to SQLite's INTEGER
                    // PRIMARY KEY, which starts at 1, steps by 1 and takes the largest rowid plus
                    // one, so an id freed by deleting the last row comes back. SQL Server starts
                    // at the seed, steps by the increment and does not reuse deleted identity
                    // values. A column with IDENTITY but no PRIMARY KEY gets no numbering here.
                    r.RemoveRange(k, close - k + 1);
                    int start = k - 1, depth = 0;
                    while (start >= 0 && !(depth == 0 && (r[start].IsSymbol(",") || r[start].IsSymbol("("))))
                    {
                        if (r[start].IsSymbol(")")) depth++;
                        if (r[start].IsSymbol("(")) depth--;
                        start--;
                    }
                    int typeAt = start + 2, end = k;
                    for (depth = 0; end < r.Count && !(depth == 0 && (r[end].IsSymbol(",") || r[end].IsSymbol(")"))); end++)
                    {
                        if (r[end].IsSymbol("(")) depth++;
                        if (r[end].IsSymbol(")")) depth--;
                    }
                    bool primaryKey = r.GetRange(k, end - k).Any(x => x.Is("PRIMARY"));
                    if (primaryKey && typeAt < k && (r[typeAt].IsName("INT") || r[typeAt].IsName("INTEGER") || r[typeAt].IsName("BIGINT")))
                        r[typeAt] = Token.Raw("INTEGER", true);
                    return true;
                }
            }
            return false;
        }

        // SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n, the LIMIT going where this SELECT ends.
        static void MoveTopToLimit(List<Token> r, int select)
        {
            int top = select + 1;
            if (top < r.Count && (r[top].Is("DISTINCT") || r[top].Is("ALL"))) top++;
            if (top + 1 >= r.Count || !r[top].Is("TOP")) return;
            int after;
            List<Token> limit;
            if (r[top + 1].IsSymbol("("))
            {
                int close = Parser.Closing(r, top + 1);
                limit = r.GetRange(top + 1, close - top);
                after = close + 1;
            }
            else
            {
                limit = new List<Token> { r[top + 1] };
                after = top + 2;
            }
            if (after < r.Count && r[after].Is("PERCENT")) throw new NotSupportedException("TOP ... PERCENT is not supported by the stand-in");
            if (after < r.Count && r[after].Is("WITH") && after + 1 < r.Count && r[after + 1].Is("TIES")) throw new NotSupportedException("TOP ... WITH TIES is not supported by the stand-in");
            r.RemoveRange(top, after - top);
            int end = select + 1, depth = 0;
            for (; end < r.Count; end++)
            {
                if (r[end].IsSymbol("(")) depth++;
                else if (r[end].IsSymbol(")") && depth-- == 0) break;
            }
            limit.Insert(0, Token.Raw("LIMIT", true));
            limit[1] = limit[1].WithSpace();
            r.InsertRange(end, limit);
        }

        static void Remove(List<Token> r, int at, int count)
        {
            if (at + count < r.Count && r[at].SpaceBefore) r[at + count] = r[at + count].WithSpace();
            r.RemoveRange(at, count);
        }

        object ObjectId(string name, string type)
        {
            name = Parser.Unqualify(name);
            string kind = type?.Trim().ToUpperInvariant();
            if ((kind == null || kind == "P") && db.Procedures.ContainsKey(name))
                return 1000000 + db.Procedures.Keys.ToList().IndexOf(name);
            if (kind == "P") return null;
            string sqliteType = kind == "U" ? "table" : kind == "V" ? "view" : null;
            ResultSet found = RunCommand("SELECT rowid FROM sqlite_master WHERE lower(name) = lower(@name) AND (@type IS NULL OR type = @type) AND type IN ('table', 'view')",
                new Dictionary<string, object> { ["@name"] = name, ["@type"] = sqliteType });
            return found.Rows.Count == 0 ? null : found.Rows[0][0];
        }

        // Runs one SQLite statement and reads its result, typing each column as SQL Server would.
        ResultSet RunCommand(string sql, Dictionary<string, object> parameters)
        {
            var result = new ResultSet();
            var baseColumns = new List<(string Table, string Column)>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (parameters != null)
                    foreach (var pair in parameters) command.Parameters.AddWithValue(pair.Key, Values.ToSqlite(pair.Value));
                using (var reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        result.RowsAffected = reader.RecordsAffected;
                        return result;
                    }
                    result.Columns = new List<ResultColumn>();
                    result.Rows = new List<object[]>();
                    DataTable schema = reader.GetSchemaTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        result.Columns.Add(new ResultColumn { Name = reader.GetName(i) });
                        DataRow row = schema.Rows[i];
                        baseColumns.Add((row["BaseTableName"] as string, row["BaseColumnName"] as string));
                    }
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++) values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        result.Rows.Add(values);
                    }
                }
            }
            for (int i = 0; i < result.Columns.Count; i++)
            {
                string declared = string.IsNullOrEmpty(baseColumns[i].Table) ? null : DeclaredType(baseColumns[i].Table, baseColumns[i].Column);
                Values.TypeColumn(result.Columns[i], declared, result.Rows, i);
            }
            return result;
        }

        string DeclaredType(string table, string column)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT type FROM pragma_table_info(@table) WHERE name = @column COLLATE NOCASE";
                command.Parameters.AddWithValue("@table", table);
                command.Parameters.AddWithValue("@column", column);
                return command.ExecuteScalar() as string;
            }
        }
    }

    // Conversions between .NET values, SQLite values and SQL Server column types.
    static class Values
    {
        static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyyMMdd", "yyyy/MM/dd", "yyyy/MM/dd HH:mm:ss" };

        static readonly System.Text.RegularExpressions.Regex DateText = new System.Text.RegularExpressions.Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}(\.\d{1,7})?$");

        public static string FormatDate(DateTime d) => d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        public static bool TryParseDate(object value, out DateTime date)
        {
            date = default;
            if (value is DateTime d) { date = d; return true; }
            if (!(value is string s)) return false;
            return DateTime.TryParseExact(s.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        public static object ToSqlite(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case DBNull _: return DBNull.Value;
                case DateTime d: return FormatDate(d);
                case DateTimeOffset o: return FormatDate(o.DateTime);
                case TimeSpan t: return t.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
                case decimal m: return (double)m;
                case float f: return (double)f;
                case bool b: return b ? 1L : 0L;
                case Guid g: return g.ToString();
                case byte or short or int: return Convert.ToInt64(value);
                default: return value;
            }
        }

        public static (ColumnKind Kind, byte Precision, byte Scale)? KindOf(string declared)
        {
            if (string.IsNullOrWhiteSpace(declared)) return null;
            string type = declared.Replace("[", "").Replace("]", "").Trim().ToLowerInvariant();
            int open = type.IndexOf('(');
            string name = (open < 0 ? type : type.Substring(0, open)).Trim();
            int[] args = open < 0 ? new int[0] : type.Substring(open + 1).TrimEnd(')').Split(',').Select(a => int.TryParse(a.Trim(), out int n) ? n : -1).ToArray();
            switch (name)
            {
                case "tinyint": return (ColumnKind.TinyInt, 0, 0);
                case "smallint": return (ColumnKind.SmallInt, 0, 0);
                case "int": case "integer": return (ColumnKind.Int, 0, 0);
                case "bigint": return (ColumnKind.BigInt, 0, 0);
                case "bit": return (ColumnKind.Bit, 0, 0);
                case "decimal": case "numeric":
                    byte precision = (byte)(args.Length > 0 && args[0] > 0 ? Math.Min(args[0], 38) : 18);
                    return (ColumnKind.Decimal, precision, (byte)(args.Length > 1 && args[1] >= 0 ? Math.Min(args[1], precision) : 0));
                case "money": return (ColumnKind.Decimal, 19, 4);
                case "smallmoney": return (ColumnKind.Decimal, 10, 4);
                case "float": case "real": case "double": return (ColumnKind.Float, 0, 0);
                case "datetime": case "datetime2": case "smalldatetime": case "date": return (ColumnKind.DateTime, 0, 0);
                case "uniqueidentifier": return (ColumnKind.Guid, 0, 0);
                case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": case "sysname": case "xml": return (ColumnKind.String, 0, 0);
                case "binary": case "varbinary": case "image": case "blob": return (ColumnKind.Binary, 0, 0);
                default: return null;
            }
        }

        // Picks the column's type (declared, else from the values) and converts the column's values to it.
        public static void TypeColumn(ResultColumn column, string declared, List<object[]> rows, int i)
        {
            var candidates = new List<(ColumnKind Kind, byte Precision, byte Scale)>();
            var fromDeclared = KindOf(declared);
            if (fromDeclared != null) candidates.Add(fromDeclared.Value);
            object first = rows.Select(row => row[i]).FirstOrDefault(v => v != null);
            if (fromDeclared == null && rows.Any(row => row[i] is double))
                candidates.Add((ColumnKind.Decimal, 38, DecimalScale(rows, i))); // SQL Server computes on DECIMAL columns exactly: no float noise
            switch (first)
            {
                case long _:
                    bool fits = rows.All(row => !(row[i] is long n) || n >= int.MinValue && n <= int.MaxValue);
                    candidates.Add((fits ? ColumnKind.Int : ColumnKind.BigInt, 0, 0));
                    break;
                case double _: candidates.Add((ColumnKind.Float, 0, 0)); break;
                case byte[] _: candidates.Add((ColumnKind.Binary, 0, 0)); break;
                case string _ when fromDeclared == null && rows.All(row => row[i] == null || row[i] is string s && DateText.IsMatch(s)):
                    candidates.Add((ColumnKind.DateTime, 0, 0)); // e.g. GETDATE(), DATEADD(...), MAX(date column)
                    break;
                case null: candidates.Add((ColumnKind.Int, 0, 0)); break;
            }
            candidates.Add((ColumnKind.String, 0, 0));
            foreach (var candidate in candidates)
            {
                var converted = new object[rows.Count];
                bool ok = true;
                for (int r = 0; r < rows.Count && ok; r++)
                    ok = rows[r][i] == null || TryConvert(rows[r][i], candidate.Kind, candidate.Scale, out converted[r]);
                if (!ok) continue;
                for (int r = 0; r < rows.Count; r++) rows[r][i] = converted[r];
                (column.Kind, column.Precision, column.Scale) = candidate;
                return;
            }
        }

        // The scale of a computed column's values as decimals (a double converts to 15 significant digits).
        static byte DecimalScale(List<object[]> rows, int i) =>
            (byte)rows.Select(row => row[i] is double d && Math.Abs(d) < 7.9e28 ? (decimal.GetBits((decimal)d)[3] >> 16) & 0xFF : 0).Max();

        static bool TryConvert(object value, ColumnKind kind, byte scale, out object result)
        {
            result = null;
            var inv = CultureInfo.InvariantCulture;
            switch (kind)
            {
                case ColumnKind.TinyInt:
                case ColumnKind.SmallInt:
                case ColumnKind.Int:
                case ColumnKind.BigInt:
                {
                    long n;
                    if (value is long l) n = l;
                    else if (value is double d && d == Math.Floor(d) && Math.Abs(d) < 9e18) n = (long)d;
                    else if (!(value is string s && long.TryParse(s.Trim(), NumberStyles.Integer, inv, out n))) return false;
                    if (kind == ColumnKind.TinyInt && (n < 0 || n > 255) || kind == ColumnKind.SmallInt && (n < short.MinValue || n > short.MaxValue)
                        || kind == ColumnKind.Int && (n < int.MinValue || n > int.MaxValue)) return false;
                    result = kind == ColumnKind.TinyInt ? (byte)n : kind == ColumnKind.SmallInt ? (short)n : kind == ColumnKind.Int ? (int)n : (object)n;
                    return true;
                }
                case ColumnKind.Decimal:
                {
                    decimal m;
                    if (value is long l) m = l;
                    else if (value is double d && Math.Abs(d) < 7.9e28) m = (decimal)d;
                    else if (!(value is string s && decimal.TryParse(s.Trim(), NumberStyles.Float, inv, out m))) return false;
                    result = Math.Round(m, scale, MidpointRounding.AwayFromZero);
                    return true;
                }
                case ColumnKind.Float:
                {
                    if (value is long l) { result = (double)l; return true; }
                    if (value is double d) { result = d; return true; }
                    if (value is string s && double.TryParse(s.Trim(), NumberStyles.Float, inv, out double p)) { result = p; return true; }
                    return false;
                }
                case ColumnKind.DateTime:
                    if (!TryParseDate(value, out DateTime date)) return false;
                    result = date;
                    return true;
                case ColumnKind.Bit:
                    if (value is long b && (b == 0 || b == 1)) { result = b == 1; return true; }
                    if (value is string t && bool.TryParse(t.Trim(), out bool v)) { result = v; return true; }
                    return false;
                case ColumnKind.Guid:
                    if (value is string g && Guid.TryParse(g, out Guid guid)) { result = guid; return true; }
                    if (value is byte[] bytes && bytes.Length == 16) { result = new Guid(bytes); return true; }
                    return false;
                case ColumnKind.Binary:
                    if (!(value is byte[])) return false;
                    result = value;
                    return true;
                default:
                    result = value is byte[] blob ? Convert.ToHexString(blob) : Convert.ToString(value, inv);
                    return true;
            }
        }

        // A procedure parameter's value converted to the parameter's declared type (in SQLite's terms).
        public static object Coerce(object value, string type)
        {
            if (value == null || value is DBNull) return null;
            var kind = KindOf(type);
            if (kind == null) return value;
            object sqlite = ToSqlite(value);
            if (kind.Value.Kind == ColumnKind.String)
            {
                string s = value is DateTime d ? FormatDate(d) : Convert.ToString(sqlite, CultureInfo.InvariantCulture);
                int open = type.IndexOf('('), length;
                // Text is cut only when the type names a length. SQL Server gives a character type
                // without a length 1 character in a declaration or parameter and 30 in CAST or
                // CONVERT. ConvertTo also comes through here, so CONVERT(varchar, x) is never cut.
                if (open > 0 && int.TryParse(type.Substring(open + 1).TrimEnd(')', ' '), out length) && s.Length > length) s = s.Substring(0, length);
                return s;
            }
            if (!TryConvert(sqlite, kind.Value.Kind, kind.Value.Scale, out object result))
                throw new InvalidOperationException($"Conversion failed when converting the value '{value}' to data type {type}.");
            return ToSqlite(result);
        }
    }

    // T-SQL functions that SQLite lacks, registered on each connection.
    static class Functions
    {
        public static void Register(SqliteConnection c)
        {
            c.CreateFunction("LEN", (string s) => s == null ? (long?)null : s.TrimEnd(' ').Length);
            c.CreateFunction("CHARINDEX", (string find, string s) => CharIndex(find, s, 1));
            c.CreateFunction("CHARINDEX", (string find, string s, long start) => CharIndex(find, s, start));
            // A negative length is clamped to 0 here. SQL Server's LEFT and RIGHT raise an invalid
            // length error for it.
            c.CreateFunction("LEFT", (string s, long n) => s?.Substring(0, (int)Math.Clamp(n, 0, s.Length)));
            c.CreateFunction("RIGHT", (string s, long n) => s?.Substring(s.Length - (int)Math.Clamp(n, 0, s.Length)));
            // A negative count gives an empty string here. SQL Server's REPLICATE returns NULL for
            // a negative count.
            c.CreateFunction("REPLICATE", (string s, long n) => s == null ? null : string.Concat(Enumerable.Repeat(s, (int)Math.Max(n, 0))));
            c.CreateFunction("NEWID", () => Guid.NewGuid().ToString());
            c.CreateFunction("SQLSERVER_DATETIME", (object v) => Values.TryParseDate(v, out DateTime d) ? Values.FormatDate(d) : v);
            c.CreateFunction("YEAR", (object d) => Part("year", d));
            c.CreateFunction("MONTH", (object d) => Part("month", d));
            c.CreateFunction("DAY", (object d) => Part("day", d));
            c.CreateFunction("DATEPART", (string part, object d) => Part(part, d));
            // This gives the part's number as text, so a month comes back as a number. SQL
            // Server's DATENAME gives names for month and weekday, such as the month's full
            // English name.
            c.CreateFunction("DATENAME", (string part, object d) => Part(part, d)?.ToString(CultureInfo.InvariantCulture));
            c.CreateFunction("DATEADD", (string part, long n, object d) => DateAdd(part, n, d));
            c.CreateFunction("DATEDIFF", (string part, object a, object b) => DateDiff(part, a, b));
            c.CreateFunction("CONVERT", (string type, object v) => ConvertTo(type, v, null));
            c.CreateFunction("CONVERT", (string type, object v, long style) => ConvertTo(type, v, style));
        }

        static long? CharIndex(string find, string s, long start)
        {
            if (find == null || s == null) return null;
            int from = (int)Math.Clamp(start - 1, 0, s.Length);
            return s.IndexOf(find, from, StringComparison.OrdinalIgnoreCase) + 1;
        }

        static string Unit(string part)
        {
            switch (part.Trim().Trim('\'').ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "year";
                case "quarter": case "qq": case "q": return "quarter";
                case "month": case "mm": case "m": return "month";
                case "dayofyear": case "dy": case "y": return "dayofyear";
                case "day": case "dd": case "d": return "day";
                case "week": case "wk": case "ww": return "week";
                case "weekday": case "dw": return "weekday";
                case "hour": case "hh": return "hour";
                case "minute": case "mi": case "n": return "minute";
                case "second": case "ss": case "s": return "second";
                default: throw new NotSupportedException($"date part '{part}' is not supported by the stand-in");
            }
        }

        static long? Part(string part, object value)
        {
            if (!Values.TryParseDate(value, out DateTime d)) return null;
            switch (Unit(part))
            {
                case "year": return d.Year;
                case "quarter": return (d.Month - 1) / 3 + 1;
                case "month": return d.Month;
                case "dayofyear": return d.DayOfYear;
                case "day": return d.Day;
                case "week": return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                case "weekday": return (int)d.DayOfWeek + 1;
                case "hour": return d.Hour;
                case "minute": return d.Minute;
                default: return d.Second;
            }
        }

        static string DateAdd(string part, long n, object value)
        {
            if (!Values.TryParseDate(value, out DateTime d)) return null;
            switch (Unit(part))
            {
                case "year": d = d.AddYears((int)n); break;
                case "quarter": d = d.AddMonths(3 * (int)n); break;
                case "month": d = d.AddMonths((int)n); break;
                case "week": d = d.AddDays(7 * n); break;
                case "hour": d = d.AddHours(n); break;
                case "minute": d = d.AddMinutes(n); break;
                case "second": d = d.AddSeconds(n); break;
                default: d = d.AddDays(n); break;
            }
            return Values.FormatDate(d);
        }

        // Counts the boundaries of the unit crossed from a to b, as SQL Server does.
        static long? DateDiff(string part, object a, object b)
        {
            if (!Values.TryParseDate(a, out DateTime x) || !Values.TryParseDate(b, out DateTime y)) return null;
            switch (Unit(part))
            {
                case "year": return y.Year - x.Year;
                case "quarter": return (y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3;
                case "month": return (y.Year - x.Year) * 12 + y.Month - x.Month;
                case "week": return (long)Math.Floor((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).TotalDays / 7);
                case "hour": return (long)(Truncate(y, TimeSpan.TicksPerHour) - Truncate(x, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": return (long)(Truncate(y, TimeSpan.TicksPerMinute) - Truncate(x, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": return (long)(Truncate(y, TimeSpan.TicksPerSecond) - Truncate(x, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                default: return (long)(y.Date - x.Date).TotalDays;
            }
        }

        static long Truncate(DateTime d, long unit) => d.Ticks - d.Ticks % unit;

        // CONVERT / CAST to a T-SQL type name, with the common date styles for CONVERT(varchar, date, style).
        static object ConvertTo(string type, object value, long? style)
        {
            if (value == null) return null;
            var kind = Values.KindOf(type) ?? throw new NotSupportedException($"CONVERT to '{type}' is not supported by the stand-in");
            if (kind.Kind <= ColumnKind.BigInt && value is double real) value = Math.Truncate(real);
            if (kind.Kind == ColumnKind.String && style != null && Values.TryParseDate(value, out DateTime date))
            {
                string format;
                switch (style.Value)
                {
                    // Style 1 and style 3 give four-digit years here, the same as 101 and 103. In
                    // SQL Server, the styles below 100 give two-digit years (mm/dd/yy and
                    // dd/mm/yy).
                    case 1: case 101: format = "MM/dd/yyyy"; break;
                    case 102: format = "yyyy.MM.dd"; break;
                    case 3: case 103: format = "dd/MM/yyyy"; break;
                    case 8: case 108: format = "HH:mm:ss"; break;
                    case 111: format = "yyyy/MM/dd"; break;
                    case 112: format = "yyyyMMdd"; break;
                    case 23: format = "yyyy-MM-dd"; break;
                    case 21: case 121: format = "yyyy-MM-dd HH:mm:ss.fff"; break;
                    case 126: format = "yyyy-MM-ddTHH:mm:ss.fff"; break;
                    // An unlisted style gives yyyy-MM-dd HH:mm:ss here. So does no style at all,
                    // since Coerce formats dates the same way. SQL Server's default style 0 gives
                    // a month abbreviation, the day, the year and a 12-hour time with AM or PM.
                    default: format = "yyyy-MM-dd HH:mm:ss"; break;
                }
                value = date.ToString(format, CultureInfo.InvariantCulture);
            }
            if (kind.Kind == ColumnKind.DateTime && type.Trim().StartsWith("date", StringComparison.OrdinalIgnoreCase) && !type.Trim().StartsWith("datetime", StringComparison.OrdinalIgnoreCase))
                return Values.TryParseDate(value, out DateTime day) ? day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : throw Failed(value, type);
            return Values.Coerce(value, type);
        }

        static Exception Failed(object value, string type) => new InvalidOperationException($"Conversion failed when converting the value '{value}' to data type {type}.");
    }
}

namespace SqlServerStandIn
{
    enum TokenKind { Word, Quoted, String, Number, Variable, Symbol, Raw }

    // A piece of T-SQL text; Raw tokens are ones the rewrites put in.
    sealed class Token
    {
        public TokenKind Kind;
        public string Text;
        public int Start = -1, End = -1;
        public bool SpaceBefore;

        public string Upper => Kind == TokenKind.Word ? Text.ToUpperInvariant() : null;
        public bool IsWordLike => Kind != TokenKind.Symbol;
        public string StringValue => Text.Substring(1, Text.Length - 2).Replace("''", "'");
        public bool Is(string word) => Kind == TokenKind.Word && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
        public bool IsSymbol(string symbol) => Kind == TokenKind.Symbol && Text == symbol;
        public bool IsName(string name) => (Kind == TokenKind.Word || Kind == TokenKind.Quoted || Kind == TokenKind.Raw) && Parser.Unquote(Text).Equals(name, StringComparison.OrdinalIgnoreCase);
        public Token WithSpace() => new Token { Kind = Kind, Text = Text, Start = Start, End = End, SpaceBefore = true };
        public static Token Raw(string text, bool space = true) => new Token { Kind = TokenKind.Raw, Text = text, SpaceBefore = space };
        public override string ToString() => Text;
    }

    sealed class Lexer
    {
        public readonly List<Token> Tokens = new List<Token>();

        public Lexer(string s)
        {
            int i = 0;
            bool space = false;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; space = true; continue; }
                if (c == '-' && At(s, i + 1) == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    space = true;
                    continue;
                }
                if (c == '/' && At(s, i + 1) == '*')
                {
                    int depth = 0;
                    do
                    {
                        if (s[i] == '/' && At(s, i + 1) == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && At(s, i + 1) == '/') { depth--; i += 2; }
                        else i++;
                    } while (depth > 0 && i < s.Length);
                    space = true;
                    continue;
                }
                int start = i, textStart = i;
                TokenKind kind;
                if (c == '\'' || (c == 'N' || c == 'n') && At(s, i + 1) == '\'')
                {
                    if (c != '\'') textStart = ++i;
                    for (i++; i < s.Length; i++)
                        if (s[i] == '\'')
                        {
                            if (At(s, i + 1) != '\'') { i++; break; }
                            i++;
                        }
                    kind = TokenKind.String;
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    for (i++; i < s.Length; i++)
                        if (s[i] == close)
                        {
                            if (At(s, i + 1) != close) { i++; break; }
                            i++;
                        }
                    kind = TokenKind.Quoted;
                }
                else if (c == '@')
                {
                    i++;
                    if (At(s, i) == '@') i++;
                    while (i < s.Length && IsWordChar(s[i])) i++;
                    kind = TokenKind.Variable;
                }
                else if (char.IsDigit(c) || c == '.' && char.IsDigit(At(s, i + 1)))
                {
                    if (c == '0' && (At(s, i + 1) == 'x' || At(s, i + 1) == 'X'))
                        for (i += 2; i < s.Length && Uri.IsHexDigit(s[i]); i++) { }
                    else
                    {
                        while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                        if ((At(s, i) == 'e' || At(s, i) == 'E') && (char.IsDigit(At(s, i + 1)) || (At(s, i + 1) == '-' || At(s, i + 1) == '+') && char.IsDigit(At(s, i + 2))))
                            for (i += 2; i < s.Length && char.IsDigit(s[i]); i++) { }
                    }
                    kind = TokenKind.Number;
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < s.Length && IsWordChar(s[i])) i++;
                    kind = TokenKind.Word;
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    i += two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "!<" || two == "!>" || two == "||" ? 2 : 1;
                    kind = TokenKind.Symbol;
                }
                Tokens.Add(new Token { Kind = kind, Text = s.Substring(textStart, i - textStart), Start = start, End = i, SpaceBefore = space });
                space = false;
            }
        }

        static char At(string s, int i) => i < s.Length ? s[i] : '\0';

        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c == '@';
    }

    abstract class Stmt { }

    sealed class Simple : Stmt { public List<Token> Tokens; }

    sealed class Block : Stmt { public readonly List<Stmt> Body = new List<Stmt>(); }

    sealed class IfStmt : Stmt
    {
        public List<Token> Condition;
        public Stmt Then, Else;
    }

    sealed class ProcDef : Stmt
    {
        public string Name, ParamsText, BodyText;
        public bool CreateOnly;
    }

    // Splits a batch into statements; T-SQL needs no semicolons, so a statement also ends where the next one starts.
    sealed class Parser
    {
        static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "EXEC", "EXECUTE", "DECLARE", "SET", "IF", "ELSE",
            "BEGIN", "END", "PRINT", "TRUNCATE", "RETURN", "COMMIT", "ROLLBACK", "WHILE",
        };

        readonly string source;
        readonly List<Token> t;
        int i;

        public Parser(string sql)
        {
            source = sql;
            t = new Lexer(sql).Tokens;
        }

        public List<Stmt> ParseAll()
        {
            var statements = new List<Stmt>();
            while (SkipSemicolons()) statements.Add(ParseOne());
            return statements;
        }

        bool SkipSemicolons()
        {
            while (i < t.Count && t[i].IsSymbol(";")) i++;
            return i < t.Count;
        }

        Token Peek(int ahead) => i + ahead < t.Count ? t[i + ahead] : null;

        Stmt ParseOne()
        {
            Token first = t[i];
            if (first.Is("BEGIN") && !(Peek(1) != null && (Peek(1).Is("TRAN") || Peek(1).Is("TRANSACTION"))))
            {
                if (Peek(1) != null && (Peek(1).Is("TRY") || Peek(1).Is("CATCH")))
                    throw new NotSupportedException("BEGIN TRY / CATCH is not supported by the stand-in");
                i++;
                var block = new Block();
                while (true)
                {
                    if (!SkipSemicolons()) throw new InvalidOperationException("Incorrect syntax: BEGIN without END.");
                    if (t[i].Is("END")) { i++; return block; }
                    block.Body.Add(ParseOne());
                }
            }
            if (first.Is("IF"))
            {
                int start = ++i, depth = 0;
                for (; i < t.Count; i++)
                {
                    if (t[i].IsSymbol("(")) depth++;
                    else if (t[i].IsSymbol(")")) depth--;
                    else if (depth == 0 && t[i].Kind == TokenKind.Word && Starters.Contains(t[i].Text)) break;
                }
                var conditional = new IfStmt { Condition = t.GetRange(start, i - start) };
                if (conditional.Condition.Count == 0 || !SkipSemicolons()) throw new InvalidOperationException("Incorrect syntax near 'IF'.");
                conditional.Then = ParseOne();
                int save = i;
                if (SkipSemicolons() && t[i].Is("ELSE"))
                {
                    i++;
                    if (!SkipSemicolons()) throw new InvalidOperationException("Incorrect syntax near 'ELSE'.");
                    conditional.Else = ParseOne();
                }
                else i = save;
                return conditional;
            }
            if (first.Is("WHILE"))
                throw new NotSupportedException("WHILE is not supported by the stand-in");
            return (Stmt)TryProcedure() ?? ReadSimple();
        }

        Simple ReadSimple()
        {
            int start = i;
            string first = t[i].Upper ?? "";
            int depth = 0, cases = 0;
            bool sawSet = false, sawSelect = false, sawValues = false;
            for (i++; i < t.Count; i++)
            {
                Token x = t[i];
                if (x.IsSymbol("(")) depth++;
                else if (x.IsSymbol(")")) depth--;
                if (depth > 0 || x.Kind != TokenKind.Word)
                {
                    if (depth == 0 && x.IsSymbol(";")) break;
                    continue;
                }
                string word = x.Upper;
                if (word == "CASE") { cases++; continue; }
                if (word == "END" && cases > 0) { cases--; continue; }
                if (word == "VALUES") sawValues = true;
                if (!Starters.Contains(word) || cases > 0 && word != "END") continue;
                string previous = t[i - 1].Upper;
                bool continues;
                switch (word)
                {
                    case "SELECT":
                        continues = previous == "UNION" || previous == "ALL" || previous == "EXCEPT" || previous == "INTERSECT" || previous == "AS"
                            || (first == "INSERT" || first == "WITH") && !sawSelect && !sawValues;
                        sawSelect = true;
                        break;
                    case "SET":
                        continues = first == "UPDATE" && !sawSet;
                        sawSet = true;
                        break;
                    case "UPDATE":
                    case "DELETE":
                        continues = previous == "ON";
                        break;
                    case "IF":
                        continues = previous == "TABLE" || previous == "VIEW" || previous == "PROCEDURE" || previous == "PROC" || previous == "INDEX";
                        break;
                    default:
                        continues = false;
                        break;
                }
                if (!continues) break;
            }
            return new Simple { Tokens = t.GetRange(start, i - start) };
        }

        // CREATE [OR ALTER] PROC[EDURE] name [(] @p type [= default] [OUTPUT], ... [)] [WITH ...] AS body: the rest of the batch.
        ProcDef TryProcedure()
        {
            int j = i;
            bool createOnly = false;
            if (t[j].Is("CREATE"))
            {
                j++;
                createOnly = true;
                if (j + 1 < t.Count && t[j].Is("OR") && t[j + 1].Is("ALTER")) { j += 2; createOnly = false; }
            }
            else if (t[j].Is("ALTER")) j++;
            else return null;
            if (j >= t.Count || !(t[j].Is("PROC") || t[j].Is("PROCEDURE"))) return null;
            string name = LastNamePart(t, j + 1, out int k);
            int asAt = -1, withAt = -1, depth = 0;
            for (int m = k; m < t.Count && asAt < 0; m++)
            {
                if (t[m].IsSymbol("(")) depth++;
                else if (t[m].IsSymbol(")")) depth--;
                else if (depth == 0 && t[m].Is("WITH") && withAt < 0) withAt = m;
                else if (depth == 0 && t[m].Is("AS")) asAt = m;
            }
            if (asAt < 0) throw new InvalidOperationException($"Incorrect syntax: CREATE PROCEDURE {name} has no AS.");
            int paramsEnd = withAt >= 0 ? withAt : asAt;
            i = t.Count;
            return new ProcDef
            {
                Name = name,
                CreateOnly = createOnly,
                ParamsText = k < paramsEnd ? source.Substring(t[k].Start, t[paramsEnd - 1].End - t[k].Start) : "",
                BodyText = asAt + 1 < t.Count ? source.Substring(t[asAt + 1].Start) : "",
            };
        }

        public static List<ProcParam> ParseParams(string text)
        {
            List<Token> tokens = new Lexer(text).Tokens;
            int from = 0, to = tokens.Count;
            if (to > 0 && tokens[0].IsSymbol("(") && Closing(tokens, 0) == to - 1) { from = 1; to--; }
            var result = new List<ProcParam>();
            foreach (List<Token> part in SplitOnCommas(tokens, from, to))
            {
                if (part.Count < 2 || part[0].Kind != TokenKind.Variable) throw new InvalidOperationException($"Incorrect syntax in procedure parameters: {text}");
                int typeEnd = part.FindIndex(x => x.IsSymbol("=") || x.Is("OUTPUT") || x.Is("OUT") || x.Is("READONLY"));
                if (typeEnd < 0) typeEnd = part.Count;
                int typeStart = part[1].Is("AS") ? 2 : 1;
                var p = new ProcParam { Name = part[0].Text, Type = text.Substring(part[typeStart].Start, part[typeEnd - 1].End - part[typeStart].Start) };
                if (typeEnd < part.Count && part[typeEnd].IsSymbol("="))
                {
                    int defaultEnd = part.FindIndex(typeEnd, x => x.Is("OUTPUT") || x.Is("OUT") || x.Is("READONLY"));
                    if (defaultEnd < 0) defaultEnd = part.Count;
                    p.Default = text.Substring(part[typeEnd + 1].Start, part[defaultEnd - 1].End - part[typeEnd + 1].Start);
                }
                result.Add(p);
            }
            return result;
        }

        public static List<List<Token>> SplitOnCommas(List<Token> tokens, int from, int to)
        {
            var parts = new List<List<Token>>();
            if (from >= to) return parts;
            var current = new List<Token>();
            int depth = 0;
            for (int k = from; k < to; k++)
            {
                if (tokens[k].IsSymbol("(")) depth++;
                else if (tokens[k].IsSymbol(")")) depth--;
                if (depth == 0 && tokens[k].IsSymbol(","))
                {
                    parts.Add(current);
                    current = new List<Token>();
                }
                else current.Add(tokens[k]);
            }
            parts.Add(current);
            return parts;
        }

        public static int Closing(List<Token> tokens, int open)
        {
            int depth = 0;
            for (int k = open; k < tokens.Count; k++)
            {
                if (tokens[k].IsSymbol("(")) depth++;
                else if (tokens[k].IsSymbol(")") && --depth == 0) return k;
            }
            throw new InvalidOperationException("Incorrect syntax: missing ')'.");
        }

        // Reads a name like a, dbo.a or [dbo].[a] starting at from; returns its last part.
        public static string LastNamePart(List<Token> tokens, int from, out int end)
        {
            string name = null;
            end = from;
            while (end < tokens.Count && (tokens[end].Kind == TokenKind.Word || tokens[end].Kind == TokenKind.Quoted))
            {
                name = Unquote(tokens[end].Text);
                end++;
                if (end < tokens.Count && tokens[end].IsSymbol(".")) end++;
                else break;
            }
            return name ?? throw new InvalidOperationException("Incorrect syntax: a name was expected.");
        }

        public static string Unqualify(string name)
        {
            string last = name.Trim();
            int dot = last.LastIndexOf('.');
            if (dot >= 0) last = last.Substring(dot + 1);
            return Unquote(last);
        }

        public static string Unquote(string name)
        {
            if (name.Length >= 2 && name[0] == '[' && name[name.Length - 1] == ']') return name.Substring(1, name.Length - 2).Replace("]]", "]");
            if (name.Length >= 2 && name[0] == '"' && name[name.Length - 1] == '"') return name.Substring(1, name.Length - 2).Replace("\"\"", "\"");
            return name;
        }
    }
}
