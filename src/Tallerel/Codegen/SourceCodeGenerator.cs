/*
 * Builds C# source text for one class or interface in a shared StringBuilder: usings, a namespace
 * block, type attributes, the type header, then a body that a subclass writes in PrintBody.
 * GenerateSourceCode clears the buffer and drives this sequence. Indentation depth is shared
 * state: Indent raises it around a callback, PrintLine and PrintIndented prefix that many tabs,
 * and Print and PrintFormat append raw text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tallerel.Codegen
{
	public abstract class SourceCodeGenerator
	{
		readonly StringBuilder sb;
		int indentLevel;

		readonly string[] usings;
		readonly string @namespace;
		readonly Kind kind;
		readonly Visibility visibility;
		readonly string typeName;
		readonly string[] attributesOnType;
		readonly string[] inherits;

		public enum Kind
		{
			Class,
			Interface
		}

		public enum Visibility
		{
			Public,
			Internal,
			Protected,
			Private
		}

		protected SourceCodeGenerator(
			string[] usings,
			string @namespace,
			Kind kind,
			Visibility visibility,
			string typeName,
			string[] attributesOnType,
			string[] inherits)
		{
			this.usings = usings;
			this.@namespace = @namespace;
			this.kind = kind;
			this.visibility = visibility;
			this.typeName = typeName;
			this.attributesOnType = attributesOnType;
			this.inherits = inherits;

			sb = new StringBuilder();
		}

		public string GenerateSourceCode()
		{
			// Clearing first lets the same generator be called again without output from earlier
			// calls piling up.
			sb.Remove(0, sb.Length);

			PrintUsingStatements();
			PrintLine();

			PrintBlock($"namespace {@namespace}", () =>
			{
				PrintTypeAttributes();
				PrintBlock(GenerateTypeName(), () =>
				{
					PrintBody();
				});
			});

			return sb.ToString();
		}

		protected void PrintBlock(string blockStart, Action body)
		{
			PrintLine(blockStart);
			PrintLine("{");
			Indent(body);
			PrintLine("}");
		}

		string GenerateTypeName()
		{
			string inheritString = "";

			if (inherits != null && inherits.Length > 0)
			{
				// Names are joined with a bare comma, so {"A","B"} gives " : A,B".
				inheritString = " : " + String.Join(",", inherits);
			}

			// Enum names are lowercased, so Visibility.Internal with Kind.Class gives "internal
			// class Foo".
			return $"{visibility.ToString().ToLower()} {kind.ToString().ToLower()} {typeName}{inheritString}";
		}

		void PrintTypeAttributes()
		{
			if (attributesOnType == null)
				return;

			foreach (string attribute in attributesOnType)
			{
				PrintLine(attribute);
			}
		}

		void PrintUsingStatements()
		{
			if (usings == null)
				return;

			foreach (string importStatement in usings)
			{
				// "System.Linq" becomes "using System.Linq;", while "using X;" is left unchanged.
				PrintLine((importStatement.StartsWith("using ") ? importStatement : "using " + importStatement) + (importStatement.EndsWith(";") ? "" : ";"));
			}
		}

		public abstract void PrintBody();

		protected void Indent(Action action)
		{
			// Each nested PrintBlock adds one tab level for its body only.
			indentLevel++;
			action();
			indentLevel--;
		}

		protected void PrintLine()
		{
			PrintLine("");
		}

		protected void PrintLine(string str)
		{
			sb.AppendLine(Indent(str));
		}

		protected void PrintFormat(string format, params object[] obj)
		{
			Print(String.Format(format, obj));
		}

		/// <summary>
		/// Adds no indent or newline, so it can continue a line begun with PrintIndented.
		/// </summary>
		protected void Print(string str)
		{
			sb.Append(str);
		}

		protected void PrintIndented(string str)
		{
			sb.Append(Indent(str));
		}

		string Indent(string str)
		{
			// At depth 2, even a blank PrintLine() writes two tabs.
			return new string('\t', indentLevel) + str;
		}
	}
}
