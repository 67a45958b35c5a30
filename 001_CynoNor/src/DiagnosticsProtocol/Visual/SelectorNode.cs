/*
 * Builds Avalonia style selector text from a linked chain of nodes. Each node writes its parent's
 * text first and then its own fragment, so walking from the last node back to the head yields
 * left-to-right selector text. Not and Or nodes recurse into their nested selectors. The two
 * public entry points differ only in how a type reference is written: as its bare name, or
 * qualified with assembly and namespace and with the generic arity suffix removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Avalonia;
using Avalonia.Controls.Converters;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input.TextInput;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Media.Fonts;
using Avalonia.Media.Immutable;
using Avalonia.Media.Imaging;
using Avalonia.Media.Transformation;
using Avalonia.Metadata;
using Avalonia.Rendering;
using Avalonia.Rendering.Composition;
using Avalonia.Rendering.Composition.Animations;
using Avalonia.Styling;
using Avalonia.Utilities;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Visual;

internal sealed record SelectorNode(AvaloniaSelectorType Type)
{
	/// <summary>
	/// Preceding node in the chain. Its text is emitted before this node's text.
	/// </summary>
	public SelectorNode? ParentSelector { get; set; }
	/// <summary>
	/// Not uses only the first entry; Or joins all entries with commas. The list is empty by
	/// default.
	/// </summary>
	public IReadOnlyList<SelectorNode> NestedSelectors { get; set; } = [];
	/// <summary>
	/// Meaning depends on Type: nth and offset for the nth-child forms, name and value for
	/// PropertyEquals, and raw appended text for the type-name-and-class forms.
	/// </summary>
	public IReadOnlyList<string> Parameters { get; set; } = [];
	/// <summary>
	/// Type written by the formatter for PropertyEquals and the type-name forms. When it is null,
	/// the type part is left out.
	/// </summary>
	public TypeReference? ParameterType { get; set; }

	public string ToAvaloniaSelector()
	{
		var sb = new StringBuilder();
		// Writes type.Name unchanged, so a generic arity suffix stays in the output.
		ToAvaloniaSelectorString(sb, (type, sb) => sb.Append(type.Name));
		return sb.ToString();
	}

	public string ToAvaloniaClipboardSelector()
	{
		var sb = new StringBuilder();
		ToAvaloniaSelectorString(sb, (type, sb) =>
		{
			var hasNamespace = false;
			// Only a TypeDefinition carries an assembly name. With both an assembly and a
			// namespace present, the output reads "{asm}ns|Name".
			if (type is TypeDefinition { AssemblyName: { } assemblyName })
			{
				sb.Append('{');
				sb.Append(assemblyName);
				sb.Append('}');
				hasNamespace = true;
			}

			if (type.Namespace is { } ns)
			{
				sb.Append(ns);
				sb.Append('|');
				hasNamespace = true;
			}

			// A bar is appended after an assembly prefix that has no namespace, so a namespace
			// gives "ns|Name" and an assembly alone gives "{asm}|Name".
			if (hasNamespace && type.Namespace is null)
			{
				sb.Append('|');
			}

			// Drops the generic arity, so "List`1" becomes "List".
			sb.Append(type.Name.Split('`') [0]);
		});
		return sb.ToString();
	}

	private void ToAvaloniaSelectorString(StringBuilder sb, Action<TypeReference, StringBuilder> typeFormatter)
	{
		// Recursing into the parent first makes the text read from the head of the chain to this
		// node.
		if (ParentSelector is not null)
		{
			ParentSelector.ToAvaloniaSelectorString(sb, typeFormatter);
		}

		switch (Type)
		{
			case AvaloniaSelectorType.Child:
				// Child selectors must be space-delimited
				sb.Append(" > ");
				break;
			case AvaloniaSelectorType.Descendant:
				sb.Append(' ');
				break;
			case AvaloniaSelectorType.Nesting:
				// The caret is written only when this nesting node heads the chain; with a parent,
				// the node adds nothing.
				if (ParentSelector is null)
				{
					sb.Append('^');
				}

				break;
			case AvaloniaSelectorType.Not:
				// With no nested selector, nothing at all is appended.
				if (NestedSelectors.FirstOrDefault() is { } notNestedSelector)
				{
					sb.Append(":not(");
					notNestedSelector.ToAvaloniaSelectorString(sb, typeFormatter);
					sb.Append(')');
				}

				break;
			case AvaloniaSelectorType.NthChild or AvaloniaSelectorType.NthLastChild:
				// Missing parameters become empty strings. For example, nth "2" and offset "1"
				// give ":nth-child(2n+1)"; nth "0" and offset "3" give "(3)".
				var nth = Parameters.Count > 0 ? Parameters[0] : string.Empty;
				var offset = Parameters.Count > 1 ? Parameters[1] : string.Empty;
				sb.Append(':');
				sb.Append(Type == AvaloniaSelectorType.NthChild ? "nth-child" : "nth-last-child");
				sb.Append('(');
				var hasNth = false;
				if (nth != "0")
				{
					hasNth = true;
					sb.Append(nth);
					sb.Append('n');
				}

				if (offset != "0")
				{
					// A negative offset already carries its sign, so nth "2" and offset "-1" give
					// "2n-1" with no '+' added.
					if (offset.StartsWith("-", StringComparison.InvariantCulture))
					{
						sb.Append(offset);
					}
					else
					{
						// The '+' appears only when an nth term precedes the offset.
						if (hasNth)
						{
							sb.Append('+');
						}

						sb.Append(offset);
					}
				}

				sb.Append(')');
				break;
			case AvaloniaSelectorType.Or:
				// Nested selectors are joined by a bare comma, and each one writes its own parent
				// chain.
				for (var i = 0; i < NestedSelectors.Count; i++)
				{
					if (i > 0)
					{
						sb.Append(',');
					}

					NestedSelectors [i].ToAvaloniaSelectorString(sb, typeFormatter);
				}

				break;
			case AvaloniaSelectorType.PropertyEquals:
				var name = Parameters.Count > 0 ? Parameters[0] : string.Empty;
				var value = Parameters.Count > 1 ? Parameters [1] : string.Empty;
				sb.Append('[');
				// With a type, the attached-property form "[(Type.Name)=value]" is written;
				// otherwise "[Name=value]". The value is appended verbatim, without quotes.
				if (ParameterType is not null)
				{
					sb.Append('(');
					typeFormatter(ParameterType, sb);
					sb.Append('.');
					sb.Append(name);
					sb.Append(')');
				}
				else
				{
					sb.Append(name);
				}

				sb.Append('=');
				sb.Append(value);
				sb.Append(']');
				break;
			case AvaloniaSelectorType.Template:
				// There should always be a space before /template/
				sb.Append(" /template/ ");
				break;
			case AvaloniaSelectorType.TypeNameAndClass or AvaloniaSelectorType.ConcreteTypeNameAndClass:
				if (ParameterType is not null)
				{
					// A concrete node writes the type directly. The plain form wraps the type in
					// ":is(...)", which in Avalonia also matches derived types.
					if (Type == AvaloniaSelectorType.ConcreteTypeNameAndClass)
					{
						typeFormatter(ParameterType, sb);
					}
					else
					{
						sb.Append(":is(");
						typeFormatter(ParameterType, sb);
						sb.Append(')');
					}
				}

				// Parameters are appended back to back with no separator added, so any prefix must
				// already be part of each string.
				foreach (var parameter in Parameters)
				{
					sb.Append(parameter);
				}

				break;
			default:
				// Any other selector type throws.
				throw new ArgumentOutOfRangeException();
		}
	}
}
