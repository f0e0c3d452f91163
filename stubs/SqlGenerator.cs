// Stand-in for an EF6 provider for MariaDB, which no registry serves: MariaDB SQL for the command trees
// this app produces; constants and EF's parameters go to the command as parameters.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using MySqlConnector;

namespace MariaDbProvider
{
    internal class SqlGenerator
    {
        class Select
        {
            public string Columns, From, Where, Order, Limit;

            public override string ToString()
            {
                return "SELECT " + (Columns ?? "*") + " FROM " + From + (Where == null ? "" : " WHERE " + Where)
                    + (Order == null ? "" : " ORDER BY " + Order) + (Limit == null ? "" : " LIMIT " + Limit);
            }
        }

        readonly MySqlCommand command = new MySqlCommand();
        // A row variable -> the variable whose table alias it stands for, where operators were merged into one SELECT.
        readonly Dictionary<string, string> rows = new Dictionary<string, string>();

        internal static MySqlCommand Generate(DbCommandTree tree)
        {
            var generator = new SqlGenerator();
            foreach (var parameter in tree.Parameters)
                generator.command.Parameters.Add(new MySqlParameter { ParameterName = parameter.Key });
            generator.command.CommandText = generator.Command(tree);
            return generator.command;
        }

        internal static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }

        string Command(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
                return Relation(query.Query, "").ToString();
            var target = ((DbModificationCommandTree)tree).Target;
            var table = Table(target.Expression) + " AS " + Quote(target.VariableName);
            rows[target.VariableName] = target.VariableName;
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var sets = insert.SetClauses.Cast<DbSetClause>().ToList();
                var sql = "INSERT INTO " + Table(target.Expression) + " (" + string.Join(", ", sets.Select(s => Quote(((DbPropertyExpression)s.Property).Property.Name)))
                    + ") VALUES (" + string.Join(", ", sets.Select(s => Sql(s.Value))) + ")";
                if (insert.Returning == null)
                    return sql;
                var key = Quote(target.VariableName) + "." + Quote(((DbScanExpression)target.Expression).Target.ElementType.KeyMembers[0].Name);
                return sql + "; SELECT " + Columns(insert.Returning) + " FROM " + table + " WHERE ROW_COUNT() > 0 AND " + key + " = LAST_INSERT_ID()";
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
                return "UPDATE " + table + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(s => Sql(s.Property) + " = " + Sql(s.Value)))
                    + " WHERE " + Sql(update.Predicate);
            return "DELETE " + Quote(target.VariableName) + " FROM " + table + " WHERE " + Sql(((DbDeleteCommandTree)tree).Predicate);
        }

        // The SELECT whose rows the variable 'row' ranges over.
        Select Relation(DbExpression e, string row)
        {
            Select select;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    rows[row] = row;
                    return new Select { From = Table(e) + " AS " + Quote(row) };
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    select = Input(filter.Input.Expression, filter.Input.VariableName, false);
                    select.Where = select.Where == null ? Sql(filter.Predicate) : "(" + select.Where + ") AND " + Sql(filter.Predicate);
                    rows[row] = filter.Input.VariableName;
                    return select;
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)e;
                    select = Input(sort.Input.Expression, sort.Input.VariableName, false);
                    select.Order = string.Join(", ", sort.SortOrder.Select(k => Sql(k.Expression) + (k.Ascending ? "" : " DESC")));
                    rows[row] = sort.Input.VariableName;
                    return select;
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    select = Input(limit.Argument, row, false);
                    select.Limit = Sql(limit.Limit);
                    return select;
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    select = Input(project.Input.Expression, project.Input.VariableName, true);
                    select.Columns = Columns(project.Projection);
                    return select;
                case DbExpressionKind.GroupBy:
                    var group = (DbGroupByExpression)e;
                    select = Input(group.Input.Expression, group.Input.VariableName, false);
                    var names = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    select.Columns = string.Join(", ", group.Aggregates.Select((a, i) => ((DbFunctionAggregate)a).Function.Name.ToUpperInvariant()
                        + "(" + Sql(a.Arguments[0]) + ") AS " + Quote(names[i].Name)));
                    return select;
                case DbExpressionKind.InnerJoin:
                    var join = (DbJoinExpression)e;
                    return new Select { From = Table(join.Left) + " INNER JOIN " + Table(join.Right) + " ON " + Sql(join.JoinCondition) };
            }
            // Only scan, filter, sort, limit, project, group-by and inner join are translated; any
            // other operator, such as an outer join, skip or a set operation, throws
            // NotSupportedException.
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        // The input's SELECT, made a derived table when the operator can't be merged into it.
        Select Input(DbExpression e, string row, bool projecting)
        {
            var select = Relation(e, row);
            return select.Columns == null && (projecting || select.Limit == null) ? select : Derived(select, row);
        }

        Select Derived(Select select, string row)
        {
            rows[row] = row;
            return new Select { From = "(" + select + ") AS " + Quote(row) };
        }

        string Table(DbExpressionBinding input)
        {
            var select = Relation(input.Expression, input.VariableName);
            return (select.Columns ?? select.Where ?? select.Order ?? select.Limit) == null ? select.From : Derived(select, input.VariableName).From;
        }

        static string Table(DbExpression scan)
        {
            var set = ((DbScanExpression)scan).Target;
            return Quote(set.Table ?? set.Name);
        }

        string Alias(string row)
        {
            string next;
            while (rows.TryGetValue(row, out next) && next != row)
                row = next;
            return row;
        }

        string Columns(DbExpression projection)
        {
            var row = (DbNewInstanceExpression)projection;
            var names = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(names[i].Name)));
        }

        string Sql(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    var variable = property.Instance as DbVariableReferenceExpression;
                    // A join's row holds its inputs' rows by their variables' names.
                    var row = variable != null ? variable.VariableName : ((DbPropertyExpression)property.Instance).Property.Name;
                    return Quote(Alias(row)) + "." + Quote(property.Property.Name);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Constant:
                    var name = "@c" + command.Parameters.Count;
                    command.Parameters.AddWithValue(name, ((DbConstantExpression)e).Value);
                    return name;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.And:
                    return Binary(e, " AND ");
                case DbExpressionKind.Or:
                    return Binary(e, " OR ");
                case DbExpressionKind.Equals:
                    return Binary(e, " = ");
                case DbExpressionKind.Function:
                    var function = (DbFunctionExpression)e;
                    if (function.Function.Name == "ToUpper")
                        return "UPPER(" + Sql(function.Arguments[0]) + ")";
                    break;
            }
            // Anything beyond properties, parameters, constants, null tests, NOT, AND, OR,
            // equality and ToUpper throws NotSupportedException, so comparisons such as less-than,
            // LIKE and arithmetic are not translated.
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        string Binary(DbExpression e, string op)
        {
            var binary = (DbBinaryExpression)e;
            return "(" + Sql(binary.Left) + op + Sql(binary.Right) + ")";
        }
    }
}
