// Stand-in for MvvmCross 3 (Cirrious) CrossCore.ExtensionMethods: property names from lambdas and value coercion.
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace Cirrious.CrossCore.ExtensionMethods
{
	public static class MvxPropertyNameExtensionMethods
	{
		/// <summary>"Prop" for () => Prop or x => x.Prop; "A.B" for x => x.A.B.</summary>
		public static string GetPropertyNameFromExpression(this LambdaExpression expression)
		{
			var path = GetMemberPath(expression.Body);
			if (path == null)
				throw new ArgumentException("Expression is not a property access: " + expression, "expression");
			var dot = path.LastIndexOf('.');
			return dot < 0 ? path : path.Substring(dot + 1);
		}

		/// <summary>The dotted member path below the lambda's parameter ("A.B" for x => x.A.B).</summary>
		public static string GetMemberPath(Expression body)
		{
			while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
				body = unary.Operand;
			var member = body as MemberExpression;
			if (member == null)
				return null;
			if (member.Expression == null || member.Expression is ParameterExpression || member.Expression is ConstantExpression)
				return member.Member.Name;
			var parent = GetMemberPath(member.Expression);
			return parent == null ? member.Member.Name : parent + "." + member.Member.Name;
		}
	}

	public static class MvxTypeExtensions
	{
		public static object CreateDefault(this Type type)
		{
			if (type == null || !type.GetTypeInfo().IsValueType || Nullable.GetUnderlyingType(type) != null)
				return null;
			return Activator.CreateInstance(type);
		}

		/// <summary>Coerces a value to the given type: null to default, numbers and strings converted, enums parsed.</summary>
		public static object MakeSafeValue(this Type propertyType, object value)
		{
			if (propertyType == null || propertyType == typeof(object))
				return value;
			if (value == null)
				return propertyType.CreateDefault();
			if (propertyType.IsInstanceOfType(value))
				return value;
			var underlying = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
			if (underlying == typeof(string))
				return Convert.ToString(value, CultureInfo.CurrentCulture);
			try
			{
				if (underlying.GetTypeInfo().IsEnum)
				{
					var text = value as string;
					return text != null ? Enum.Parse(underlying, text, true) : Enum.ToObject(underlying, value);
				}
				if (underlying == typeof(Guid))
					return Guid.Parse(value.ToString());
				if (value is IConvertible)
					return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
				Platform.MvxTrace.Warning("Could not convert '{0}' to {1}: {2}", value, propertyType.Name, e.Message);
				return propertyType.CreateDefault();
			}
			return value;
		}
	}
}
