// Stand-in for the Dapper.Contrib package, which the registry does not serve: the table and key
// attributes and the IDbConnection extensions the program calls, written on top of Dapper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Dapper.Contrib.Extensions
{
    /// <summary>Names the table that a class is stored in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        public string Name { get; set; }
    }

    /// <summary>Marks a key that the database generates.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
    }

    /// <summary>Marks a key that the caller supplies.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExplicitKeyAttribute : Attribute
    {
    }

    public static class SqlMapperExtensions
    {
        public static T Get<T>(this IDbConnection connection, object id, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            string sql = "SELECT * FROM " + TableName(typeof(T)) + " WHERE " + KeyProperty(typeof(T)).Name + " = @id";
            return connection.QueryFirstOrDefault<T>(sql, new { id }, transaction, commandTimeout);
        }

        public static IEnumerable<T> GetAll<T>(this IDbConnection connection, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Query<T>("SELECT * FROM " + TableName(typeof(T)), null, transaction, true, commandTimeout).ToList();
        }

        public static long Insert<T>(this IDbConnection connection, T entityToInsert, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            Type type = ElementType(typeof(T));
            PropertyInfo key = KeyProperty(type);
            List<string> columns = Columns(type).Where(p => p != key || !IsGeneratedKey(p)).Select(p => p.Name).ToList();
            string sql = "INSERT INTO " + TableName(type) + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + ")";
            // This returns the number of rows the INSERT touched. Dapper.Contrib's Insert does
            // otherwise for a single entity: it returns the key the database generated and writes
            // it into the entity's key property. This stub never sets that property.
            return connection.Execute(sql, entityToInsert, transaction, commandTimeout);
        }

        public static bool Update<T>(this IDbConnection connection, T entityToUpdate, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            Type type = ElementType(typeof(T));
            PropertyInfo key = KeyProperty(type);
            string sets = string.Join(", ", Columns(type).Where(p => p != key).Select(p => p.Name + " = @" + p.Name));
            string sql = "UPDATE " + TableName(type) + " SET " + sets + " WHERE " + key.Name + " = @" + key.Name;
            return connection.Execute(sql, entityToUpdate, transaction, commandTimeout) > 0;
        }

        public static bool DeleteAll<T>(this IDbConnection connection, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Execute("DELETE FROM " + TableName(typeof(T)), null, transaction, commandTimeout) > 0;
        }

        /// <summary>
        /// Deletes one row, or each row of a list, by its key.
        /// </summary>
        public static async Task<bool> DeleteAsync<T>(this IDbConnection connection, T entityToDelete, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            Type type = ElementType(typeof(T));
            PropertyInfo key = KeyProperty(type);
            string sql = "DELETE FROM " + TableName(type) + " WHERE " + key.Name + " = @" + key.Name;
            return await connection.ExecuteAsync(sql, entityToDelete, transaction, commandTimeout) > 0;
        }

        /// <summary>
        /// The row type of T, or of its elements when T is a list; Dapper runs the statement once
        /// per element of a list.
        /// </summary>
        private static Type ElementType(Type type)
        {
            if (type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault();
                if (element != null)
                {
                    return element;
                }
            }
            return type;
        }

        private static string TableName(Type type)
        {
            TableAttribute table = type.GetCustomAttribute<TableAttribute>(true);
            return table != null ? table.Name : type.Name + "s";
        }

        private static IEnumerable<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0);
        }

        private static bool IsGeneratedKey(PropertyInfo property)
        {
            return property.GetCustomAttribute<ExplicitKeyAttribute>(true) == null;
        }

        /// <summary>
        /// The [Key] or [ExplicitKey] property, else one named id.
        /// </summary>
        private static PropertyInfo KeyProperty(Type type)
        {
            List<PropertyInfo> columns = Columns(type).ToList();
            // When a type has several [Key] or [ExplicitKey] properties, this takes the first and
            // matches on it alone. Dapper.Contrib instead matches Update and Delete on all key
            // properties, and its Get throws a DataException unless there is exactly one key.
            PropertyInfo key = columns.FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>(true) != null || p.GetCustomAttribute<ExplicitKeyAttribute>(true) != null)
                ?? columns.FirstOrDefault(p => string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase));
            if (key == null)
            {
                throw new DataException(type.Name + " has no key property.");
            }
            return key;
        }
    }
}
