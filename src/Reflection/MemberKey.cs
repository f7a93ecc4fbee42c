/*
 * Converts reflection members to and from string keys made of a prefix, a dotted scope, a member
 * name and a parenthesised list of parameter types, such as "M:NS.Type.Run(System.Int32)". Each
 * public method builds a private MemberKey, either from a MemberInfo or by parsing a key string,
 * and then reads its five string fields. GetMemberKey formats those fields back into a key,
 * GetName and GetFullName pick display text out of them, and GetMemberInfo searches the given
 * assemblies for the type and then for the member. In keys, dots inside member names are written
 * as '#' and by-reference '&' as '@'.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;

namespace Reflector.Reflection
{
	public sealed class MemberKey
	{
		private MemberKey() { }

		/// <summary>
		/// Every field starts empty, so a null member, a member with no declaring type, or a member
		/// kind not matched below leaves an empty prefix, which GetMemberKey turns into an empty
		/// string.
		/// </summary>
		private MemberKey(MemberInfo memberInfo) 
		{
			prefix = string.Empty;
			namespaceName = string.Empty;
			type = string.Empty;
			name = string.Empty;
			parameters = string.Empty;

			if (memberInfo != null)
			{
				Type declaringType = memberInfo.DeclaringType;
				// A type holds its own scope: its namespace and name fill the key, while name and
				// parameters stay empty.
				if (memberInfo is Type)
				{
					declaringType = (Type) memberInfo;
					prefix = "T:";
				}

				if (declaringType != null)
				{
					// For a nested type this is the namespace plus the enclosing type names, e.g.
					// "NS.Outer" for NS.Outer.Inner, so the key reads "T:NS.Outer.Inner".
					namespaceName = TypeInformation.GetResolutionScope(declaringType);
					type = declaringType.Name;
						
					if (prefix != "T:")
					{
						name = memberInfo.Name;

						if (memberInfo is MethodBase)
						{
							MethodBase methodBase = (MethodBase) memberInfo;

							prefix = "M:";
							parameters = GetParameters(methodBase.GetParameters(), methodBase.CallingConvention == CallingConventions.VarArgs);

						}

						if (memberInfo is PropertyInfo)
						{
							PropertyInfo propertyInfo = (PropertyInfo) memberInfo;
							
							prefix = "P:";
							
							// If reading the index parameters throws SecurityException, the
							// property keeps an empty parameter list.
							try
							{
								parameters = GetParameters(propertyInfo.GetIndexParameters(), false);
							}
							catch (System.Security.SecurityException)
							{
							}
						}

						if (memberInfo is EventInfo)
							prefix = "E:";

						if (memberInfo is FieldInfo)
							prefix = "F:";
					}
				}
			}
		}

		/// <summary>
		/// Parses a key, and text without a two-character "X:" prefix is treated as a type. Trace
		/// for "M:NS.Type.#ctor(System.Int32)": prefix "M:", parameters "(System.Int32)", name
		/// ".ctor", type "Type", namespace "NS".
		/// </summary>
		private MemberKey(string memberKey) 
		{
			prefix = string.Empty;
			namespaceName = string.Empty;
			type = string.Empty;
			name = string.Empty;
			parameters = string.Empty;

			prefix = "T:";
			if (memberKey.Length >= 2)
				if (memberKey[1] == ':')
				{
					prefix = memberKey.Substring(0, 2);
					memberKey = memberKey.Substring(2);
				}

			// Parameters are cut off first so that dots inside parameter type names are not taken
			// as scope separators.
			int parameterIndex = memberKey.IndexOf('(');
			if (parameterIndex != -1)
			{
				parameters = memberKey.Substring(parameterIndex).Replace('@', '&');
				memberKey = memberKey.Substring(0, parameterIndex);
			}

			namespaceName = memberKey;

			// For a namespace key the whole remaining text is the namespace. Other keys peel off
			// the last dotted part as the type name, or for members as the member name followed by
			// the type name.
			if (prefix != "N:")
			{
				string typeName = memberKey;

				int typeIndex = memberKey.LastIndexOf('.');
				if (typeIndex != -1)
				{
					namespaceName = memberKey.Substring(0, typeIndex);
					typeName = memberKey.Substring(typeIndex + 1);
				}

				if (prefix == "T:")
					type = typeName;
				else
				{
					name = typeName.Replace('#', '.');

					typeIndex = namespaceName.LastIndexOf('.');
					if (typeIndex != -1)
					{
						type = namespaceName.Substring(typeIndex + 1);
						namespaceName = namespaceName.Substring(0, typeIndex);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first type in the assembly whose simple name matches and whose enclosing
		/// scope equals resolutionScope, or null when none matches. Nested types are compared by
		/// their declaring type's full name with '+' turned into '.', and top-level types by their
		/// namespace, which is empty for the global namespace.
		/// </summary>
		private static Type ResolveType(string resolutionScope, string typeName, Assembly assembly)
		{
			Type[] loadedTypes = new Type[0];

			try
			{
				// If the assembly fails to load some types, the search still covers the types
				// that did load; the others stand as null entries.
				loadedTypes = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				loadedTypes = ex.Types;
			}
			catch (Exception ex)
			{
				// Any other failure goes to ExceptionManager, and the search then runs over an
				// empty array, giving null.
				ExceptionManager.SendException(ex);
			}

			foreach (Type loadedType in loadedTypes)
				if (loadedType != null && loadedType.Name == typeName)
				{
					if (loadedType.DeclaringType != null)
					{
						string declaringType = loadedType.DeclaringType.FullName.Replace("+", ".");
						if (declaringType == resolutionScope)
							return loadedType;
					}
					else
					{
						string nameSpace = loadedType.Namespace == null ? string.Empty : loadedType.Namespace;
						if (nameSpace == resolutionScope)
							return loadedType;
					}
				}

			return null;
		}

		/// <summary>
		/// Builds the parenthesised list of parameter full type names, with "?" for a missing type.
		/// No parameters and no varargs gives an empty string, so parameterless members carry no
		/// parentheses. Varargs adds a trailing comma, e.g. "(System.Int32,)", or "(,)" when there
		/// are no fixed parameters.
		/// </summary>
		private static string GetParameters(ParameterInfo[] parameters, bool varArgs)
		{
			if (parameters != null)
				if (parameters.Length != 0 || varArgs)
				{
					StringBuilder value = new StringBuilder();

					value.Append("(");

					bool first = true;
					for (int index = 0; index < parameters.Length; index++)
					{
						if (!first)
							value.Append(",");

						ParameterInfo parameter = parameters[index];
						value.Append(parameter.ParameterType != null ? parameter.ParameterType.FullName : "?");
						first = false;
					}
					if (varArgs)
						value.Append(",");
					value.Append(")");

					return value.ToString();
				}

			return string.Empty;
		}

		public static string GetMemberKey(MemberInfo memberInfo) 
		{
			MemberKey memberKey = new MemberKey(memberInfo);
			if (memberKey.prefix == "N:")
				return memberKey.prefix + memberKey.namespaceName; 
			else
			{
				string memberResolutionScope = memberKey.namespaceName.Length > 0 ? memberKey.namespaceName + "." + memberKey.type : memberKey.type;
		
				// string.IsInterned gives the pooled instance of a matching literal or null, and
				// null or an unknown prefix falls to default and yields an empty key.
				switch (string.IsInterned(memberKey.prefix))
				{
				case "T:":
					return memberKey.prefix + memberResolutionScope;
				case "M:":
					// A constructor named ".ctor" is written "#ctor" so that its dot does not
					// split the key when it is parsed back.
					return memberKey.prefix + memberResolutionScope + "." + memberKey.name.Replace('.', '#') + memberKey.parameters.Replace('&', '@');
				case "P:":
					return memberKey.prefix + memberResolutionScope + "." + memberKey.name.Replace('.', '#') + memberKey.parameters.Replace('&', '@');
				case "E:":
				case "F:":
					return memberKey.prefix + memberResolutionScope + "." + memberKey.name.Replace('.', '#');
				default:
					return string.Empty;
				}
			}

		}

		/// <summary>
		/// Looks up the type in each assembly in turn and searches the members declared on that
		/// type, public or not, instance or static. A later match overwrites an earlier one, within
		/// a type and across assemblies, so the last match is returned, or null. Namespace keys and
		/// a null assemblies array give null.
		/// </summary>
		public static MemberInfo GetMemberInfo(string memberName, Assembly[] assemblies) 
		{
			MemberKey memberKey = new MemberKey(memberName);
			MemberInfo retval = null;

			if (assemblies != null)
				if (memberKey.prefix != "N:")
				{
					// Methods and properties compare the name plus the parameter text as
					// GetParameters formats it, which tells overloads apart, while events and
					// fields compare only the name.
					string memberNameReference = memberKey.name + memberKey.parameters;

					Type sourceType = null;
					foreach (Assembly assembly in assemblies)
					{
						sourceType = ResolveType(memberKey.namespaceName, memberKey.type, assembly);

						if (sourceType != null)
						{
							switch (string.IsInterned(memberKey.prefix))
							{
							case "T:":
								retval = sourceType;
								break;
							case "M:":
								// Constructors are searched alongside methods because keys use the
								// same "M:" prefix for both.
								ArrayList methodBases = new ArrayList();
								
								methodBases.AddRange(sourceType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static));
								methodBases.AddRange(sourceType.GetConstructors(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static));

								foreach (MethodBase methodBase in methodBases)
									if (memberNameReference == methodBase.Name + GetParameters(methodBase.GetParameters(), methodBase.CallingConvention == CallingConventions.VarArgs))
										retval = methodBase;

								break;
							case "E:":
								EventInfo[] eventInfos = new EventInfo[0];
								try 
								{
									eventInfos = sourceType.GetEvents(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
								}
								catch (Exception ex)
								{
									ExceptionManager.SendException(ex);
								}
								
								foreach (EventInfo eventInfo in eventInfos)
									if (memberKey.name == eventInfo.Name)
										retval = eventInfo;

								break;
							case "P:":
								PropertyInfo[] propertyInfos = new PropertyInfo[0];
								try 
								{
									propertyInfos = sourceType.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
								}
								catch (Exception ex)
								{
									ExceptionManager.SendException(ex);
								}

								foreach (PropertyInfo propertyInfo in propertyInfos)
									if (memberNameReference == propertyInfo.Name + GetParameters(propertyInfo.GetIndexParameters(), false))
										retval = propertyInfo;

								break;
							case "F:":
								FieldInfo[] fieldInfos = new FieldInfo[0];
								try 
								{
									fieldInfos = sourceType.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
								}
								catch (Exception ex)
								{
									ExceptionManager.SendException(ex);
								}

								foreach (FieldInfo fieldInfo in fieldInfos)
									if (memberKey.name == fieldInfo.Name)
										retval = fieldInfo;

								break;
							default:
								break;
							}
						}
					}
				}

			return retval;
		}

		/// <summary>
		/// Returns the last simple part: the namespace for "N:", the type name for "T:", and
		/// otherwise the member name with '#' restored to '.'.
		/// </summary>
		public static string GetName(string memberKey) 
		{
			MemberKey key = new MemberKey(memberKey);
			if (key.prefix.Length == 0)
				return string.Empty;
			else
				if (key.prefix == "N:")
					return key.namespaceName;
				else
					if (key.prefix == "T:")
						return key.type;
					else
						return key.name;
		}

		/// <summary>
		/// Like GetMemberKey output without the prefix, except that names keep their dots and a
		/// method without parameters gets "()", e.g. "M:NS.Type.Run" gives "NS.Type.Run()".
		/// </summary>
		public static string GetFullName(string memberName) 
		{
			MemberKey memberKey = new MemberKey(memberName);
			if (memberKey.prefix == "N:")
				return memberKey.namespaceName; 
			else
			{
				string memberResolutionScope = memberKey.namespaceName.Length > 0 ? memberKey.namespaceName + "." + memberKey.type : memberKey.type;

				switch (string.IsInterned(memberKey.prefix))
				{
				case "T:":
					return memberResolutionScope;
				case "M:":
					return memberResolutionScope + "." + memberKey.name + (memberKey.parameters.Length == 0 ? "()" : memberKey.parameters);
				case "P:":
					return memberResolutionScope + "." + memberKey.name + memberKey.parameters;
				case "E:":
				case "F:":
					return memberResolutionScope + "." + memberKey.name;
				default:
					return string.Empty;
				}
			}
		}

		private string prefix; // Ecma supported prefixes are: E, F, M, N, P, T.
		/// <summary>
		/// Namespace, or for nested types the namespace and enclosing type names joined by dots.
		/// </summary>
		private string namespaceName;
		private string type;
		private string name;
		private string parameters;
	}
}
