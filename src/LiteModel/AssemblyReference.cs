/*
 * Reads a managed assembly's metadata with System.Reflection.Metadata and turns its namespaces and
 * types into lite model elements on demand. Instances are shared per full path through Get. Get,
 * GetFrameworkAssemblies and FindElementByFullName run under LiteElement.LoadLock. A lookup by
 * full name builds a name index once, maps the name to a metadata handle, and GetElement turns
 * each handle into one cached element, creating parents first so a type hangs under its namespace
 * or declaring type. Members, nested types and namespace contents are read only when a
 * children-loader delegate runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// One assembly file. It reads the file's metadata and gives its types and namespaces as lite
	/// elements, and serves as their assembly model. The metadata is read on first use, the index of
	/// names on the first lookup, a type's members on the first read of its children.
	/// </summary>
	public class AssemblyReference : IAssemblyModel
	{
		/// <summary>
		/// Maps the three visibility bits of TypeAttributes, values 0 to 7, to a visibility. The
		/// order is not-public and public for top-level types, then nested public, private, family,
		/// assembly, family-and-assembly and family-or-assembly. For example, a nested family type
		/// (4) reads as Protected.
		/// </summary>
		static readonly MemberVisibility[] TypeVisibilities = { MemberVisibility.Internal, MemberVisibility.Public, MemberVisibility.Public, MemberVisibility.Private, MemberVisibility.Protected, MemberVisibility.Internal, MemberVisibility.Internal, MemberVisibility.ProtectedInternal };
		/// <summary>
		/// Maps the member access bits shared by methods and fields, values 0 to 6. Private scope
		/// and private both become Private; family-and-assembly and assembly become Internal; then
		/// come Protected, ProtectedInternal and Public. A family method (4) reads as Protected.
		/// </summary>
		static readonly MemberVisibility[] MemberVisibilities = { MemberVisibility.Private, MemberVisibility.Private, MemberVisibility.Internal, MemberVisibility.Internal, MemberVisibility.Protected, MemberVisibility.ProtectedInternal, MemberVisibility.Public };
		/// <summary>
		/// Holds one instance per full path. It is filled only by Get and never emptied, so each
		/// instance, its element cache and its opened reader stay for the life of the process.
		/// </summary>
		static Dictionary<string, AssemblyReference> _Cache = new Dictionary<string, AssemblyReference>();
		/// <summary>
		/// Built on the first GetFrameworkAssemblies call and reused after that.
		/// </summary>
		static AssemblyReference[] _FrameworkAssemblies;

		string _FilePath;
		List<string> _Aliases = new List<string>();
		PEReader _PEReader;
		MetadataReader _Reader;
		LiteSignatureTypeProvider _Provider;
		/// <summary>
		/// Both indexes map a dotted full name to a namespace or type handle and are always filled
		/// together. A null _Index means neither has been built yet.
		/// </summary>
		Dictionary<string, Handle> _Index;
		Dictionary<string, Handle> _IndexIgnoreCase;
		/// <summary>
		/// Each handle maps to one element, so repeated lookups and the parent links of different
		/// types share the same namespace and type objects.
		/// </summary>
		Dictionary<Handle, LiteElement> _Elements = new Dictionary<Handle, LiteElement>();
		string[] _FriendAssemblyNames;

		public AssemblyReference(string filePath)
		{
			_FilePath = filePath;
		}

		/// <summary>
		/// The shared instance for the file.
		/// </summary>
		public static AssemblyReference Get(string path)
		{
			// The lock ensures that two threads asking for the same file get the same instance.
			lock (LiteElement.LoadLock)
			{
				// Normalizing the path first lets relative and absolute spellings of one file
				// share a cache entry.
				string fullPath = Path.GetFullPath(path);
				AssemblyReference result;
				if (!_Cache.TryGetValue(fullPath, out result))
					_Cache[fullPath] = result = new AssemblyReference(fullPath);
				return result;
			}
		}
		/// <summary>
		/// The core library, then the other managed assemblies of the runtime's folder.
		/// </summary>
		public static AssemblyReferenceCollection GetFrameworkAssemblies()
		{
			lock (LiteElement.LoadLock)
			{
				if (_FrameworkAssemblies == null)
				{
					// The core library comes first, then the rest of its folder in ordinal order
					// so the list is the same on every run. The core library itself and files
					// without metadata are skipped.
					List<AssemblyReference> assemblies = new List<AssemblyReference>();
					assemblies.Add(Get(CoreLibraryPath));
					string[] paths = Directory.GetFiles(Path.GetDirectoryName(CoreLibraryPath), "*.dll");
					Array.Sort(paths, StringComparer.Ordinal);
					foreach (string path in paths)
						if (path != CoreLibraryPath && HasMetadata(path))
							assemblies.Add(Get(path));
					_FrameworkAssemblies = assemblies.ToArray();
				}
				// Each call gets a new collection over the cached array, so a caller that adds or
				// removes entries does not change what later callers see.
				AssemblyReferenceCollection result = new AssemblyReferenceCollection();
				result.AddRange(_FrameworkAssemblies);
				return result;
			}
		}
		static bool HasMetadata(string path)
		{
			// Opens the file only to check for metadata; disposing the reader closes the stream.
			using (PEReader reader = new PEReader(File.OpenRead(path)))
				return reader.HasMetadata;
		}

		public IElement FindElementByFullName(string fullName, bool includeNamespaces, bool isCaseSensitive)
		{
			lock (LiteElement.LoadLock)
			{
				// The index is built once, on the first lookup, by walking from the root namespace
				// with an empty prefix.
				if (_Index == null)
				{
					_Index = new Dictionary<string, Handle>(StringComparer.Ordinal);
					_IndexIgnoreCase = new Dictionary<string, Handle>(StringComparer.OrdinalIgnoreCase);
					AddToIndex(Reader.GetNamespaceDefinitionRoot(), String.Empty);
				}
				Handle handle;
				// The ignore-case index is used when exact case is not required, so system.string
				// finds System.String.
				if (!(isCaseSensitive ? _Index : _IndexIgnoreCase).TryGetValue(fullName, out handle))
					return null;
				// Namespaces are in the index too but are returned only on request; System.IO
				// gives null through the two-argument overload.
				if (handle.Kind == HandleKind.NamespaceDefinition && !includeNamespaces)
					return null;
				return GetElement(handle);
			}
		}
		public IElement FindElementByFullName(string fullName, bool isCaseSensitive)
		{
			return FindElementByFullName(fullName, false, isCaseSensitive);
		}

		void AddToIndex(string fullName, Handle handle)
		{
			// A later name overwrites an equal key. In the ignore-case index, names that differ
			// only in case keep the last one added.
			_Index[fullName] = handle;
			_IndexIgnoreCase[fullName] = handle;
		}
		/// <summary>
		/// Indexes this level's types before descending into child namespaces. A child's full name
		/// is the prefix plus its simple segment: the root gives System, then "System." plus IO
		/// gives System.IO.
		/// </summary>
		void AddToIndex(NamespaceDefinition definition, string prefix)
		{
			foreach (TypeDefinitionHandle type in definition.TypeDefinitions)
				AddToIndex(type, prefix);
			foreach (NamespaceDefinitionHandle child in definition.NamespaceDefinitions)
			{
				// _Reader is already open here, because indexing starts only after the Reader
				// getter has run.
				string fullName = prefix + _Reader.GetString(_Reader.GetNamespaceDefinition(child).Name);
				AddToIndex(fullName, child);
				AddToIndex(_Reader.GetNamespaceDefinition(child), fullName + ".");
			}
		}
		void AddToIndex(TypeDefinitionHandle handle, string prefix)
		{
			// A hidden type is skipped together with all its nested types, because the recursion
			// below is never reached.
			if (!IsVisible(handle))
				return;
			TypeDefinition definition = _Reader.GetTypeDefinition(handle);
			// The key keeps the backtick arity, as in System.Collections.Generic.List`1, while the
			// element built later has it stripped. Nested types are joined with a dot, as in
			// Outer.Inner.
			string fullName = prefix + _Reader.GetString(definition.Name);
			AddToIndex(fullName, handle);
			foreach (TypeDefinitionHandle nested in definition.GetNestedTypes())
				AddToIndex(nested, fullName + ".");
		}

		/// <summary>
		/// Private members, and names containing '&lt;', are left out of the model.
		/// </summary>
		static bool IsHidden(string name, MemberVisibility visibility)
		{
			return visibility == MemberVisibility.Private || name.IndexOf('<') >= 0;
		}
		bool IsVisible(TypeDefinitionHandle handle)
		{
			TypeDefinition definition = _Reader.GetTypeDefinition(handle);
			return !IsHidden(_Reader.GetString(definition.Name), TypeVisibilities[(int)(definition.Attributes & TypeAttributes.VisibilityMask)]);
		}
		bool HasAttribute(CustomAttributeHandleCollection attributes, string name)
		{
			foreach (CustomAttributeHandle handle in attributes)
				if (GetAttributeName(handle) == name)
					return true;
			return false;
		}
		/// <summary>
		/// An attribute's constructor is either a method defined in this assembly or a member
		/// reference to another assembly. Either way its declaring type is decoded and only the
		/// simple name is returned, so ExtensionAttribute matches in any namespace.
		/// </summary>
		string GetAttributeName(CustomAttributeHandle handle)
		{
			EntityHandle constructor = _Reader.GetCustomAttribute(handle).Constructor;
			EntityHandle type = constructor.Kind == HandleKind.MethodDefinition ? _Reader.GetMethodDefinition((MethodDefinitionHandle)constructor).GetDeclaringType() : _Reader.GetMemberReference((MemberReferenceHandle)constructor).Parent;
			return _Provider.Decode(type, default(EntityHandle)).Name;
		}
		/// <summary>
		/// Removes one by-ref layer, so ref int becomes int; other types pass through unchanged.
		/// </summary>
		static LiteTypeReferenceExpression StripByRef(LiteTypeReferenceExpression type)
		{
			return type.TypeReferenceType == TypeReferenceType.Reference ? (LiteTypeReferenceExpression)type.BaseType : type;
		}
		/// <summary>
		/// Cuts the generic arity suffix: Dictionary`2 gives Dictionary, and a name without a
		/// backtick is returned as is.
		/// </summary>
		static string StripArity(string name)
		{
			int separator = name.IndexOf('`');
			return separator < 0 ? name : name.Substring(0, separator);
		}

		/// <summary>
		/// Creates the element for a namespace or type handle the first time it is asked for, then
		/// caches it. Building it may first build its parent, which recurses outward and stops at
		/// the root namespace or at a type in no namespace.
		/// </summary>
		LiteElement GetElement(Handle handle)
		{
			LiteElement element;
			if (!_Elements.TryGetValue(handle, out element))
			{
				element = handle.Kind == HandleKind.NamespaceDefinition ? CreateNamespace((NamespaceDefinitionHandle)handle) : CreateType((TypeDefinitionHandle)handle);
				_Elements[handle] = element;
			}
			return element;
		}
		LiteNamespaceElement CreateNamespace(NamespaceDefinitionHandle handle)
		{
			NamespaceDefinition definition = _Reader.GetNamespaceDefinition(handle);
			LiteNamespaceElement result = new LiteNamespaceElement(_Reader.GetString(definition.Name));
			result.SetAssemblyModel(this);
			// The root namespace has a nil parent and stays unparented.
			if (!definition.Parent.IsNil)
				result.SetParent(GetElement(definition.Parent));
			// Contents are read only when the namespace's children are first needed. Hidden types
			// are left out; all child namespaces are kept.
			result.SetChildrenLoader(delegate
			{
				foreach (TypeDefinitionHandle type in definition.TypeDefinitions)
					if (IsVisible(type))
						result.AddMember(GetElement(type));
				foreach (NamespaceDefinitionHandle child in definition.NamespaceDefinitions)
					result.AddMember(GetElement(child));
			});
			return result;
		}
		LiteTypeElement CreateType(TypeDefinitionHandle handle)
		{
			TypeDefinition definition = _Reader.GetTypeDefinition(handle);
			TypeAttributes attributes = definition.Attributes;
			// The element's name has its arity removed, so List`1 is named List.
			string name = StripArity(_Reader.GetString(definition.Name));
			LiteTypeReferenceExpression baseType = definition.BaseType.IsNil ? null : _Provider.Decode(definition.BaseType, handle);
			string baseName = baseType == null ? null : baseType.FullSignature;
			LiteTypeElement result;
			// The kind is chosen in this order: the interface flag, then a base of System.Enum for
			// enumerations, System.MulticastDelegate for delegates, System.ValueType for structs,
			// and otherwise class. System.Enum itself derives from System.ValueType, so the extra
			// name check keeps it a class, while System.Int32 becomes a struct.
			if ((attributes & TypeAttributes.Interface) != 0)
				result = new LiteInterfaceElement(name);
			else if (baseName == "System.Enum")
				result = new LiteEnumerationElement(name);
			else if (baseName == "System.MulticastDelegate")
				result = new LiteDelegateElement(name);
			else if (baseName == "System.ValueType" && (name != "Enum" || _Reader.GetString(definition.Namespace) != "System"))
				result = new LiteStructElement(name);
			else
				result = new LiteClassElement(name);
			result.SetAssemblyModel(this);
			result.Visibility = TypeVisibilities[(int)(attributes & TypeAttributes.VisibilityMask)];
			result.IsAbstract = (attributes & TypeAttributes.Abstract) != 0;
			// Metadata marks a static class as both abstract and sealed, so both flags together
			// mean IsStatic; IsAbstract is also true for such a class.
			result.IsStatic = (attributes & (TypeAttributes.Abstract | TypeAttributes.Sealed)) == (TypeAttributes.Abstract | TypeAttributes.Sealed);
			// A nested type's generic parameters in metadata repeat those of its declaring type
			// first, and skipping that many keeps only its own. For Outer<T>.Inner<U>, Inner lists
			// T and U, and only U is added.
			int outerTypeParameters = 0;
			// Nested types hang under their declaring type and top-level types under their
			// namespace; a type in the global namespace gets no parent.
			if (definition.IsNested)
			{
				result.SetParent(GetElement(definition.GetDeclaringType()));
				outerTypeParameters = _Reader.GetTypeDefinition(definition.GetDeclaringType()).GetGenericParameters().Count;
			}
			else if (!definition.Namespace.IsNil)
				result.SetParent(GetElement(definition.NamespaceDefinition));
			AddTypeParameters(result, definition.GetGenericParameters(), outerTypeParameters, handle);
			// The base type becomes the primary ancestor and each implemented interface becomes a
			// secondary one; System.Object has a nil base and gets no primary ancestor.
			if (baseType != null)
			{
				baseType.SetParent(result);
				result.SetPrimaryAncestor(baseType);
			}
			foreach (InterfaceImplementationHandle implementation in definition.GetInterfaceImplementations())
			{
				LiteTypeReferenceExpression ancestor = _Provider.Decode(_Reader.GetInterfaceImplementation(implementation).Interface, handle);
				ancestor.SetParent(result);
				result.AddSecondaryAncestor(ancestor);
			}
			// Members are read only when the type's children are first needed.
			result.SetChildrenLoader(delegate { AddMembers(result, handle); });
			return result;
		}
		/// <summary>
		/// Adds type parameters from index first onward. Each one gets its constraints in the order
		/// class, struct, named types, new().
		/// </summary>
		void AddTypeParameters(LiteElement owner, GenericParameterHandleCollection handles, int first, EntityHandle context)
		{
			TypeParameterCollection typeParameters = (TypeParameterCollection)((IGenericElement)owner).TypeParameters;
			for (int i = first; i < handles.Count; i++)
			{
				GenericParameter definition = _Reader.GetGenericParameter(handles[i]);
				GenericParameterAttributes attributes = definition.Attributes;
				LiteTypeParameter typeParameter = new LiteTypeParameter(_Reader.GetString(definition.Name));
				typeParameter.SetParent(owner);
				if ((attributes & GenericParameterAttributes.ReferenceTypeConstraint) != 0)
					typeParameter.AddConstraint(new LiteClassTypeParameterConstraint());
				if ((attributes & GenericParameterAttributes.NotNullableValueTypeConstraint) != 0)
					typeParameter.AddConstraint(new LiteStructTypeParameterConstraint());
				foreach (GenericParameterConstraintHandle constraint in definition.GetConstraints())
					typeParameter.AddConstraint(new LiteNamedTypeParameterConstraint(_Provider.Decode(_Reader.GetGenericParameterConstraint(constraint).Type, context)));
				// new() is not added when the struct constraint is set, because metadata also sets
				// the default-constructor flag on struct-constrained parameters.
				if ((attributes & GenericParameterAttributes.DefaultConstructorConstraint) != 0 && (attributes & GenericParameterAttributes.NotNullableValueTypeConstraint) == 0)
					typeParameter.AddConstraint(new LiteNewTypeParameterConstraint());
				typeParameters.Add(typeParameter);
			}
		}
		/// <summary>
		/// Gathers visible nested types, fields, methods, properties and events, in that order.
		/// Null entries from hidden members are dropped at the end.
		/// </summary>
		void AddMembers(LiteTypeElement type, TypeDefinitionHandle handle)
		{
			TypeDefinition definition = _Reader.GetTypeDefinition(handle);
			List<IElement> members = new List<IElement>();
			foreach (TypeDefinitionHandle nested in definition.GetNestedTypes())
				if (IsVisible(nested))
					members.Add(GetElement(nested));
			foreach (FieldDefinitionHandle field in definition.GetFields())
				members.Add(CreateField(type, field, handle));
			foreach (MethodDefinitionHandle method in definition.GetMethods())
			{
				MethodDefinition methodDefinition = _Reader.GetMethodDefinition(method);
				// Accessors come with their property or event; operators and constructors stay.
				if ((methodDefinition.Attributes & (MethodAttributes.SpecialName | MethodAttributes.RTSpecialName)) != MethodAttributes.SpecialName || _Reader.GetString(methodDefinition.Name).StartsWith("op_"))
					members.Add(CreateMethod(type, method));
			}
			foreach (PropertyDefinitionHandle property in definition.GetProperties())
				members.Add(CreateProperty(type, property, handle));
			foreach (EventDefinitionHandle eventHandle in definition.GetEvents())
				members.Add(CreateEvent(type, eventHandle, handle));
			foreach (IElement member in members)
				if (member != null)
					type.AddMember(member);
		}
		/// <summary>
		/// Used for methods, properties and events, all of which take their flags from a method's
		/// attributes.
		/// </summary>
		static void SetModifiers(LiteMemberElement member, MethodAttributes attributes)
		{
			member.Visibility = MemberVisibilities[(int)(attributes & MethodAttributes.MemberAccessMask)];
			member.IsStatic = (attributes & MethodAttributes.Static) != 0;
			member.IsAbstract = (attributes & MethodAttributes.Abstract) != 0;
			member.IsVirtual = (attributes & MethodAttributes.Virtual) != 0;
			// A virtual method with the new-slot flag starts its own slot; without that flag it
			// reuses a base slot and counts as an override.
			member.IsOverride = member.IsVirtual && (attributes & MethodAttributes.NewSlot) == 0;
		}
		LiteMemberElement CreateField(LiteTypeElement type, FieldDefinitionHandle handle, TypeDefinitionHandle typeHandle)
		{
			FieldDefinition definition = _Reader.GetFieldDefinition(handle);
			FieldAttributes attributes = definition.Attributes;
			string name = _Reader.GetString(definition.Name);
			MemberVisibility visibility = MemberVisibilities[(int)(attributes & FieldAttributes.FieldAccessMask)];
			// Hidden fields and special-name fields are skipped, which drops the value__ field
			// that holds an enumeration's underlying value.
			if (IsHidden(name, visibility) || (attributes & FieldAttributes.SpecialName) != 0)
				return null;
			// Fields of an enumeration become enum members with no type. Other fields take their
			// decoded type with any by-ref layer stripped.
			LiteMemberElement result = type is LiteEnumerationElement ? new LiteEnumElement(name) : new LiteFieldElement(name, StripByRef(definition.DecodeSignature(_Provider, typeHandle)));
			result.Visibility = visibility;
			result.IsStatic = (attributes & FieldAttributes.Static) != 0;
			result.IsConst = (attributes & FieldAttributes.Literal) != 0;
			return result;
		}
		LiteMethodElement CreateMethod(LiteTypeElement type, MethodDefinitionHandle handle)
		{
			// An accessor that a property does not have comes as a nil handle and gives null.
			if (handle.IsNil)
				return null;
			MethodDefinition definition = _Reader.GetMethodDefinition(handle);
			string name = _Reader.GetString(definition.Name);
			if (IsHidden(name, MemberVisibilities[(int)(definition.Attributes & MethodAttributes.MemberAccessMask)]))
				return null;
			// Instance and static constructors both carry RTSpecialName and are named after the
			// type instead of .ctor or .cctor.
			bool isConstructor = (definition.Attributes & MethodAttributes.RTSpecialName) != 0;
			MethodSignature<LiteTypeReferenceExpression> signature = definition.DecodeSignature(_Provider, handle);
			LiteMethodElement result = new LiteMethodElement(isConstructor ? type.Name : name, StripByRef(signature.ReturnType), isConstructor);
			SetModifiers(result, definition.Attributes);
			result.IsExtensionMethod = HasAttribute(definition.GetCustomAttributes(), "ExtensionAttribute");
			AddTypeParameters(result, definition.GetGenericParameters(), 0, handle);
			foreach (ParameterHandle parameterHandle in definition.GetParameters())
			{
				Parameter parameter = _Reader.GetParameter(parameterHandle);
				// Sequence number 0 is the return value's row, and real parameters count from 1.
				// The second parameter, number 2, therefore reads ParameterTypes[1].
				if (parameter.SequenceNumber == 0)
					continue;
				LiteTypeReferenceExpression parameterType = signature.ParameterTypes[parameter.SequenceNumber - 1];
				ArgumentDirection direction = ArgumentDirection.In;
				// For a by-ref parameter, the in flag keeps In, the out flag gives Out, and
				// anything else gives Ref. A plain parameter with ParamArrayAttribute, such as
				// params object[] args, becomes ParamArray.
				if (parameterType.TypeReferenceType == TypeReferenceType.Reference)
				{
					if ((parameter.Attributes & ParameterAttributes.In) == 0)
						direction = (parameter.Attributes & ParameterAttributes.Out) != 0 ? ArgumentDirection.Out : ArgumentDirection.Ref;
				}
				else if (HasAttribute(parameter.GetCustomAttributes(), "ParamArrayAttribute"))
					direction = ArgumentDirection.ParamArray;
				result.AddParameter(new LiteParameterElement(_Reader.GetString(parameter.Name), StripByRef(parameterType), direction, (parameter.Attributes & ParameterAttributes.Optional) != 0));
			}
			return result;
		}
		LitePropertyElement CreateProperty(LiteTypeElement type, PropertyDefinitionHandle handle, TypeDefinitionHandle typeHandle)
		{
			PropertyDefinition definition = _Reader.GetPropertyDefinition(handle);
			PropertyAccessors accessors = definition.GetAccessors();
			LiteMethodElement getter = CreateMethod(type, accessors.Getter);
			LiteMethodElement setter = CreateMethod(type, accessors.Setter);
			// A property whose accessors are both missing or hidden is dropped.
			if (getter == null && setter == null)
				return null;
			LiteTypeReferenceExpression propertyType = StripByRef(definition.DecodeSignature(_Provider, typeHandle).ReturnType);
			LitePropertyElement result = new LitePropertyElement(_Reader.GetString(definition.Name), propertyType);
			propertyType.SetParent(result);
			// Modifiers come from the getter when there is one, otherwise from the setter.
			SetModifiers(result, _Reader.GetMethodDefinition(getter != null ? accessors.Getter : accessors.Setter).Attributes);
			result.GetMethod = getter;
			result.SetMethod = setter;
			LiteMethodElement accessor = getter != null ? getter : setter;
			// Index parameters are the getter's parameters, or the setter's parameters without its
			// trailing value. For this[int i] with get and set, both routes give one parameter; a
			// plain property gives zero.
			int parameterCount = getter != null ? getter.Parameters.Count : setter.Parameters.Count - 1;
			for (int i = 0; i < parameterCount; i++)
				result.Parameters.Add(accessor.Parameters[i]);
			// Accessors are parented to the property, since they were not added as members of the
			// type.
			if (getter != null)
				getter.SetParent(result);
			if (setter != null)
				setter.SetParent(result);
			return result;
		}
		LiteEventElement CreateEvent(LiteTypeElement type, EventDefinitionHandle handle, TypeDefinitionHandle typeHandle)
		{
			EventDefinition definition = _Reader.GetEventDefinition(handle);
			// Visibility and modifiers come from the add accessor alone.
			MethodAttributes attributes = _Reader.GetMethodDefinition(definition.GetAccessors().Adder).Attributes;
			string name = _Reader.GetString(definition.Name);
			if (IsHidden(name, MemberVisibilities[(int)(attributes & MethodAttributes.MemberAccessMask)]))
				return null;
			LiteEventElement result = new LiteEventElement(name, _Provider.Decode(definition.Type, typeHandle));
			SetModifiers(result, attributes);
			return result;
		}

		/// <summary>
		/// The runtime's core library; GetFrameworkAssemblies scans the folder that contains it.
		/// </summary>
		public static string CoreLibraryPath { get { return typeof(object).Assembly.Location; } }
		public string FilePath { get { return _FilePath; } }
		/// <summary>
		/// The list itself is returned, so callers add aliases to it directly.
		/// </summary>
		public List<string> Aliases { get { return _Aliases; } }
		MetadataReader Reader
		{
			get
			{
				// The file is opened on the first read of Reader, not in the constructor, and the
				// signature provider is created at the same time. _Provider stays null until then,
				// so decoding runs only after Reader has been read.
				if (_Reader == null)
				{
					_PEReader = new PEReader(File.OpenRead(_FilePath), PEStreamOptions.PrefetchMetadata);
					_Reader = _PEReader.GetMetadataReader();
					_Provider = new LiteSignatureTypeProvider(_Reader);
				}
				return _Reader;
			}
		}
		/// <summary>
		/// The simple name of the assembly.
		/// </summary>
		public string AssemblyName { get { return Reader.GetString(Reader.GetAssemblyDefinition().Name); } }
		/// <summary>
		/// The names (without public key) that the assembly's InternalsVisibleTo attributes give.
		/// </summary>
		public string[] FriendAssemblyNames
		{
			get
			{
				// Computed once and cached; an assembly without InternalsVisibleTo attributes
				// gives an empty array.
				if (_FriendAssemblyNames == null)
				{
					List<string> names = new List<string>();
					foreach (CustomAttributeHandle handle in Reader.GetAssemblyDefinition().GetCustomAttributes())
						if (GetAttributeName(handle) == "InternalsVisibleToAttribute")
						{
							BlobReader value = _Reader.GetBlobReader(_Reader.GetCustomAttribute(handle).Value);
							// Skips the two-byte prolog at the start of every custom attribute
							// blob, so the next read is the first constructor argument.
							value.ReadUInt16();
							// Keeps only the text before the first comma, so "Friend,
							// PublicKey=..." gives Friend.
							names.Add(value.ReadSerializedString().Split(',')[0].Trim());
						}
					_FriendAssemblyNames = names.ToArray();
				}
				return _FriendAssemblyNames;
			}
		}
	}

	/// <summary>
	/// A plain list type, used as the result of GetFrameworkAssemblies.
	/// </summary>
	public class AssemblyReferenceCollection : List<AssemblyReference>
	{
	}
}
