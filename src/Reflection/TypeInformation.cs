/*
 * Reflection helpers for browsing types. The member getters return an empty array instead of
 * throwing, and pass any exception to ExceptionManager.SendException. The other methods compute a
 * type's directly implemented interfaces, its list of base types, the dotted scope that encloses
 * it, and a name-based comparison of two types.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Reflector.Reflection
{
	internal sealed class TypeInformation
	{
		private TypeInformation() { }

		/// <summary>
		/// True for concrete delegate types; Delegate and MulticastDelegate themselves are
		/// excluded, Delegate because it is not its own subclass.
		/// </summary>
		public static bool IsDelegate(Type type)
		{
			return type.IsSubclassOf(typeof(Delegate)) && (type != typeof(MulticastDelegate));
		}

		public static ConstructorInfo[] GetConstructors(Type type, BindingFlags bindingFlags)
		{
			ConstructorInfo[] constructors = new ConstructorInfo[0];
			try 
			{
				constructors = type.GetConstructors(bindingFlags);
			}
			catch (Exception ex)
			{
				ExceptionManager.SendException(ex);
			}
			return constructors;
		}

		public static MethodInfo[] GetMethods(Type type, BindingFlags bindingFlags)
		{
			MethodInfo[] methods = new MethodInfo[0];
			try 
			{
				methods = type.GetMethods(bindingFlags);
			}
			catch (Exception ex)
			{
				ExceptionManager.SendException(ex);
			}
			return methods;
		}

		public static PropertyInfo[] GetProperties(Type type, BindingFlags bindingFlags)
		{
			PropertyInfo[] properties = new PropertyInfo[0];
			try 
			{
				properties = type.GetProperties(bindingFlags);
			}
			catch (Exception ex)
			{
				ExceptionManager.SendException(ex);
			}
			return properties;
		}

		public static EventInfo[] GetEvents(Type type, BindingFlags bindingFlags)
		{
			EventInfo[] events = new EventInfo[0];
			try 
			{
				events = type.GetEvents(bindingFlags);
			}
			catch (Exception ex)
			{
				ExceptionManager.SendException(ex);
			}
			return events;
		}

		public static FieldInfo[] GetFields(Type type, BindingFlags bindingFlags)
		{
			FieldInfo[] fields = new FieldInfo[0];
			try 
			{
				fields = type.GetFields(bindingFlags);
			}
			catch (Exception ex)
			{
				ExceptionManager.SendException(ex);
			}
			return fields;
		}

		public static MemberInfo[] GetMembers(Type type, BindingFlags bindingFlags)
		{
			MemberInfo[] members = new MemberInfo[0];
			try 
			{
				members = type.GetMembers(bindingFlags);
			}
			catch (Exception ex)
			{
				ExceptionManager.SendException(ex);
			}
			return members;
		}

		/// <summary>
		/// Keeps only the interfaces not reached through the base class or through another
		/// interface of the type. For class C : B, IList where B implements IDisposable, the full
		/// set IList, ICollection, IEnumerable, IDisposable shrinks to IList. A null type gives an
		/// empty array.
		/// </summary>
		public static Type[] GetInterfaces(Type type) 
		{
			Type[] interfaces = new Type[0];
			if (type != null)
			{
				ArrayList interfaceList = new ArrayList(type.GetInterfaces());
				if (type.BaseType != null)
				{
					foreach (Type parentInterfaceType in type.BaseType.GetInterfaces())
						if (interfaceList.Contains(parentInterfaceType))
							interfaceList.Remove(parentInterfaceType);
				}
				foreach (Type interfaceType in type.GetInterfaces())
				{
					foreach (Type parentInterfaceType in interfaceType.GetInterfaces())
						if (interfaceList.Contains(parentInterfaceType))
							interfaceList.Remove(parentInterfaceType);
				}
				interfaces = new Type[interfaceList.Count];  
				interfaceList.CopyTo(interfaces, 0);
			}
			return interfaces;
		}

		/// <summary>
		/// The base class, when there is one, comes first, followed by the interfaces from
		/// GetInterfaces.
		/// </summary>
		public static Type[] GetBaseTypes(Type type) 
		{
			ArrayList baseTypes = new ArrayList();
			if (type.BaseType != null)
				baseTypes.Add(type.BaseType);
			baseTypes.AddRange(TypeInformation.GetInterfaces(type));
			
			Type[] types = new Type[baseTypes.Count];  
			baseTypes.CopyTo(types, 0);
			
			return types;
		}

		/// <summary>
		/// Recurses outward through declaring types. For NS.Outer.Inner.Leaf it yields
		/// "NS.Outer.Inner", and for a top-level type just its namespace, or an empty string in the
		/// global namespace, with no leading dot.
		/// </summary>
		public static string GetResolutionScope(Type type)
		{			
			if (type.DeclaringType != null)
			{
				string declaringName = GetResolutionScope(type.DeclaringType);
				if (declaringName.Length != 0)
					declaringName += ".";
				return declaringName + type.DeclaringType.Name;
			}
		
			return type.Namespace != null ? type.Namespace : string.Empty;
		}

		public static string GetFullName(Type type)
		{
		 	return type == null ? string.Empty : type.FullName;
		}

		public static string GetUniqueName(Type type)
		{
			return type == null ? string.Empty : type.AssemblyQualifiedName;
		}

		/// <summary>
		/// Separate Type instances count as equal when their names, full names and assembly full
		/// names all match, and one null with one non-null gives false.
		/// </summary>
		public static bool Compare(Type t1, Type t2)
		{
			if (t1 == t2)
				return true;

			if ((t1 == null) || (t2 == null))
				return false;

			if (t1.Name != t2.Name)
				return false;

			if (t1.FullName != t2.FullName)
				return false;

			if (t1.Module.Assembly.FullName != t2.Assembly.FullName)
				return false;

			return true;
		}
	}
}
