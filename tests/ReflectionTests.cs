/*
 * Checks the reflection helpers against fixed cases: member keys built from members and resolved
 * back through a list of assemblies, the name and full name taken from a key, a reflection call
 * that fails, and the base-type list of a framework class. Sample supplies one member of each
 * kind, and PartlyLoadedAssembly supplies an assembly whose type list loads only in part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Reflector.Reflection;
using Xunit;

namespace Reflector.Tests
{
	/// <summary>
	/// Gives one member of each kind a key can name: a nested type, a method with a by-ref
	/// parameter, a constructor, an indexer, a field and an event.
	/// </summary>
	public class Sample
	{
		public class Nested { }
		public Sample(int value) { }
		public void Swap(ref int value) { }
		public string this[int index] { get { return null; } }
		public int Count;
		public event EventHandler Changed { add { } remove { } }
	}

	/// <summary>
	/// GetTypes throws a ReflectionTypeLoadException whose type array holds Sample and a null, so a
	/// lookup through it has to find Sample among the types that did load.
	/// </summary>
	public class PartlyLoadedAssembly : Assembly
	{
		public override Type[] GetTypes()
		{
			throw new ReflectionTypeLoadException(new Type[] { typeof(Sample), null }, new Exception[] { new TypeLoadException() });
		}
	}

	public class ReflectionTests
	{
		[Fact]
		public void MemberKeysResolveBackToTheirMembers()
		{
			MemberInfo[] members = {
				typeof(Sample.Nested),
				typeof(Sample).GetMethod("Swap"),
				typeof(Sample).GetConstructor(new Type[] { typeof(int) }),
				typeof(Sample).GetProperty("Item"),
				typeof(Sample).GetField("Count"),
				typeof(Sample).GetEvent("Changed") };
			// keys[i] is the expected key for members[i]: a by-ref int is written System.Int32@,
			// the constructor #ctor, and the indexer Item with its parameter list.
			string[] keys = {
				"T:Reflector.Tests.Sample.Nested",
				"M:Reflector.Tests.Sample.Swap(System.Int32@)",
				"M:Reflector.Tests.Sample.#ctor(System.Int32)",
				"P:Reflector.Tests.Sample.Item(System.Int32)",
				"F:Reflector.Tests.Sample.Count",
				"E:Reflector.Tests.Sample.Changed" };

			// Each pair is checked both ways, from member to key and from key back to the same
			// member found in Sample's assembly.
			for (int index = 0; index < members.Length; index++)
			{
				Assert.Equal(keys[index], MemberKey.GetMemberKey(members[index]));
				Assert.Equal(members[index], MemberKey.GetMemberInfo(keys[index], new Assembly[] { typeof(Sample).Assembly }));
			}

			Assert.Equal(typeof(Sample), MemberKey.GetMemberInfo("T:Reflector.Tests.Sample", new Assembly[] { new PartlyLoadedAssembly() }));
			Assert.Equal("Swap", MemberKey.GetName(keys[1]));
			// GetFullName turns the @ of a by-ref parameter into &.
			Assert.Equal("Reflector.Tests.Sample.Swap(System.Int32&)", MemberKey.GetFullName(keys[1]));
			// A method key with no parameter list gets empty parentheses.
			Assert.Equal("Reflector.Tests.Sample.Run()", MemberKey.GetFullName("M:Reflector.Tests.Sample.Run"));
		}

		[Fact]
		public void FailedReflectionCallReturnsEmptyArray()
		{
			Assert.Empty(TypeInformation.GetMethods(null, BindingFlags.Public | BindingFlags.Instance));
		}

		[Fact]
		public void BaseTypesAreBaseClassThenOnlyAddedInterfaces()
		{
			Type[] baseTypes = TypeInformation.GetBaseTypes(typeof(ArrayList));

			Assert.Equal(typeof(object), baseTypes[0]);
			Assert.Equal(new HashSet<Type> { typeof(IList), typeof(ICloneable) }, new HashSet<Type>(baseTypes.Skip(1)));
			Assert.True(TypeInformation.IsDelegate(typeof(EventHandler)));
			Assert.False(TypeInformation.IsDelegate(typeof(MulticastDelegate)));
		}
	}
}
