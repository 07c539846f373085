/*
 * Builds a lightweight element tree for what an assembly's metadata declares: namespaces, types,
 * members, parameters and generic constraints, each naming its kind through ElementType. Every
 * element that takes a type reference, parameter or constraint sets itself as that object's
 * parent, so the parent walk in ElementBase leads from a type reference back up to its member.
 * LiteSignatureTypeProvider is handed to System.Reflection.Metadata signature decoding, which
 * calls its Get methods inner types first. Type definitions and references become a plain name
 * with a Source chain of outer types or namespace parts, and a generic instantiation then hands
 * its arguments out along that chain.
 */
using System;
using System.Collections.Immutable;
using System.Reflection.Metadata;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A namespace read from an assembly; its children are its types and nested namespaces.
	/// </summary>
	public class LiteNamespaceElement : LiteElement, INamespaceElement
	{
		public LiteNamespaceElement(string name)
			: base(name)
		{
		}
		/// <summary>
		/// Members are stored as ordinary children, so nested namespaces and types show up in
		/// Children in the order they were added.
		/// </summary>
		public void AddMember(IElement member)
		{
			AddChild(member);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Namespace; } }
	}

	public class LiteInterfaceElement : LiteTypeElement, IInterfaceElement
	{
		public LiteInterfaceElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Interface; } }
	}

	public class LiteEnumerationElement : LiteTypeElement, IEnumerationElement
	{
		public LiteEnumerationElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Enum; } }
	}

	/// <summary>
	/// A delegate type; its return type and parameters are those of its Invoke method.
	/// </summary>
	public class LiteDelegateElement : LiteTypeElement, IDelegateElement
	{
		public LiteDelegateElement(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Scans the children for the first method named Invoke and returns null when there is
		/// none, so Type and Parameters below need that method to have been added as a child first.
		/// </summary>
		IMethodElement Invoke
		{
			get
			{
				foreach (IElement member in Children)
					if (member.Name == "Invoke" && member is IMethodElement)
						return (IMethodElement)member;
				return null;
			}
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Delegate; } }
		/// <summary>
		/// Gives the whole child list, not only Invoke.
		/// </summary>
		public IElementCollection DelegateMethods { get { return Children; } }
		public ITypeReferenceExpression Type { get { return Invoke.Type; } }
		public ParameterDeclarationCollection Parameters { get { return Invoke.Parameters; } }
	}

	/// <summary>
	/// A method or constructor; a constructor is named like its type.
	/// </summary>
	public class LiteMethodElement : LiteMemberElement, IMethodElement
	{
		ITypeReferenceExpression _Type;
		bool _IsConstructor;
		bool _IsExtensionMethod;
		/// <summary>
		/// Both collections start empty; IsGeneric takes its answer from the count of
		/// _TypeParameters.
		/// </summary>
		ParameterDeclarationCollection _Parameters = new ParameterDeclarationCollection();
		TypeParameterCollection _TypeParameters = new TypeParameterCollection();

		/// <summary>
		/// The return type is parented to the method, so a walk up from the type reference reaches
		/// this method.
		/// </summary>
		public LiteMethodElement(string name, LiteTypeReferenceExpression type, bool isConstructor)
			: base(name)
		{
			_Type = type;
			_IsConstructor = isConstructor;
			type.SetParent(this);
		}

		/// <summary>
		/// Each parameter is parented to the method and appended, so Parameters reports them in the
		/// order they were added.
		/// </summary>
		public void AddParameter(LiteParameterElement parameter)
		{
			parameter.SetParent(this);
			_Parameters.Add(parameter);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
		public ParameterDeclarationCollection Parameters { get { return _Parameters; } }
		public bool IsConstructor { get { return _IsConstructor; } }
		public bool IsExtensionMethod
		{
			get { return _IsExtensionMethod; }
			set { _IsExtensionMethod = value; }
		}
		public bool IsGeneric { get { return _TypeParameters.Count > 0; } }
		public ITypeParameterCollection TypeParameters { get { return _TypeParameters; } }
		/// <summary>
		/// Always null for lite methods.
		/// </summary>
		public IElement GenericTemplate { get { return null; } }
	}

	/// <summary>
	/// A field or parameter with its type.
	/// </summary>
	public class LiteVariableElement : LiteMemberElement, IBaseVariable
	{
		ITypeReferenceExpression _Type;

		/// <summary>
		/// The type reference is parented to the variable, as methods and events do with theirs.
		/// </summary>
		public LiteVariableElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			_Type = type;
			type.SetParent(this);
		}

		public ITypeReferenceExpression Type { get { return _Type; } }
		/// <summary>
		/// These three are fixed to false for every lite variable.
		/// </summary>
		public bool IsAspxTag { get { return false; } }
		public bool IsRunAtServer { get { return false; } }
		public bool IsTypeDef { get { return false; } }
	}

	public class LiteFieldElement : LiteVariableElement, IFieldElement
	{
		public LiteFieldElement(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}
		public override LanguageElementType ElementType
		{
			// IsConst comes from the member base: a constant field reports Const, any other field
			// Variable.
			get { return IsConst ? LanguageElementType.Const : LanguageElementType.Variable; }
		}
		public object NodeLink { get { return null; } }
	}

	public class LiteParameterElement : LiteVariableElement, IParameterElement
	{
		ArgumentDirection _Direction;
		bool _IsOptional;

		/// <summary>
		/// Direction and optionality are set once here and exposed read-only.
		/// </summary>
		public LiteParameterElement(string name, LiteTypeReferenceExpression type, ArgumentDirection direction, bool isOptional)
			: base(name, type)
		{
			_Direction = direction;
			_IsOptional = isOptional;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Parameter; } }
		public ArgumentDirection Direction { get { return _Direction; } }
		public bool IsOptional { get { return _IsOptional; } }
	}

	public class LiteEventElement : LiteMemberElement, IEventElement
	{
		ITypeReferenceExpression _Type;

		public LiteEventElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			_Type = type;
			type.SetParent(this);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Event; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
	}

	public class LiteEnumElement : LiteMemberElement, IEnumElement
	{
		public LiteEnumElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EnumElement; } }
	}

	public class LiteTypeParameter : LiteElement, ITypeParameter
	{
		TypeParameterConstraintCollection _Constraints = new TypeParameterConstraintCollection();

		public LiteTypeParameter(string name)
			: base(name)
		{
		}

		/// <summary>
		/// The constraint is parented to this type parameter and appended, keeping the order of the
		/// calls.
		/// </summary>
		public void AddConstraint(LiteTypeParameterConstraint constraint)
		{
			constraint.SetParent(this);
			_Constraints.Add(constraint);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeParameter; } }
		public ITypeParameterConstraintCollection Constraints { get { return _Constraints; } }
	}

	public class LiteTypeParameterConstraint : LiteElement, ITypeParameterConstraint
	{
		public LiteTypeParameterConstraint(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeParameterConstraint; } }
	}

	public class LiteNamedTypeParameterConstraint : LiteTypeParameterConstraint, INamedTypeParameterConstraint
	{
		ITypeReferenceExpression _TypeReference;

		/// <summary>
		/// The constraint takes the type reference's name as it stands at construction as its own
		/// name.
		/// </summary>
		public LiteNamedTypeParameterConstraint(LiteTypeReferenceExpression typeReference)
			: base(typeReference.Name)
		{
			_TypeReference = typeReference;
			typeReference.SetParent(this);
		}
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
	}

	public class LiteClassTypeParameterConstraint : LiteTypeParameterConstraint, IClassTypeParameterConstraint
	{
		/// <summary>
		/// The keywords class, struct and new serve as names for these constraint kinds, which
		/// carry no type reference.
		/// </summary>
		public LiteClassTypeParameterConstraint()
			: base("class")
		{
		}
	}

	public class LiteStructTypeParameterConstraint : LiteTypeParameterConstraint, IStructTypeParameterConstraint
	{
		public LiteStructTypeParameterConstraint()
			: base("struct")
		{
		}
	}

	public class LiteNewTypeParameterConstraint : LiteTypeParameterConstraint, INewTypeParameterConstraint
	{
		public LiteNewTypeParameterConstraint()
			: base("new")
		{
		}
	}

	/// <summary>
	/// Makes type references of metadata signatures. A type is named by its plain name with its
	/// namespace and outer types as the Source chain; the context is the type or method whose
	/// type parameters the signature may name.
	/// </summary>
	class LiteSignatureTypeProvider : ISignatureTypeProvider<LiteTypeReferenceExpression, EntityHandle>
	{
		/// <summary>
		/// Used for generic parameter lookups; the other Get methods are given their reader by the
		/// decoder.
		/// </summary>
		MetadataReader _Reader;

		public LiteSignatureTypeProvider(MetadataReader reader)
		{
			_Reader = reader;
		}

		/// <summary>
		/// Chains namespace parts left to right, each earlier part becoming the Source of the next:
		/// "System.Collections" gives Collections with Source System. An empty namespace gives
		/// null, so a type in the global namespace has no Source.
		/// </summary>
		static LiteTypeReferenceExpression CreateNamespaceReference(string name)
		{
			LiteTypeReferenceExpression result = null;
			if (name.Length > 0)
				foreach (string part in name.Split('.'))
					result = new LiteTypeReferenceExpression(part, result);
			return result;
		}
		/// <summary>
		/// Gives each level of the chain (outer types first) as many arguments as its name's
		/// arity (List`1), and strips the arity from the name. Returns the count of arguments used.
		/// </summary>
		static int AddTypeArguments(LiteTypeReferenceExpression level, ImmutableArray<LiteTypeReferenceExpression> typeArguments)
		{
			LiteTypeReferenceExpression source = level.Source as LiteTypeReferenceExpression;
			// Recursion runs to the outermost level first, so outer types take the first arguments
			// and the returned index tells this level where its own arguments start.
			int index = source == null ? 0 : AddTypeArguments(source, typeArguments);
			int separator = level.Name.IndexOf('`');
			if (separator < 0)
				return index;
			// Example: Outer`1 with nested Inner`1 and arguments [A, B]: Outer takes A (index 0 to
			// 1) and becomes Outer, Inner takes B (index 1 to 2) and becomes Inner, and 2 is
			// returned.
			int count = Int32.Parse(level.Name.Substring(separator + 1));
			// The name is changed in place through the Name setter, so the arity suffix is gone
			// from then on.
			level.Name = level.Name.Substring(0, separator);
			for (int i = 0; i < count; i++)
				level.AddTypeArgument(typeArguments[index++]);
			return index;
		}
		static LiteTypeReferenceExpression CreateParameterReference(MetadataReader reader, GenericParameterHandleCollection parameters, int index)
		{
			return new LiteTypeReferenceExpression(reader.GetString(reader.GetGenericParameter(parameters[index]).Name));
		}

		/// <summary>
		/// Handles only definition, reference and specification handles; any other kind is cast to
		/// a specification handle, which the metadata library rejects.
		/// </summary>
		public LiteTypeReferenceExpression Decode(EntityHandle handle, EntityHandle context)
		{
			if (handle.Kind == HandleKind.TypeDefinition)
				return GetTypeFromDefinition(_Reader, (TypeDefinitionHandle)handle, 0);
			if (handle.Kind == HandleKind.TypeReference)
				return GetTypeFromReference(_Reader, (TypeReferenceHandle)handle, 0);
			return GetTypeFromSpecification(_Reader, context, (TypeSpecificationHandle)handle, 0);
		}

		public LiteTypeReferenceExpression GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind)
		{
			TypeDefinition definition = reader.GetTypeDefinition(handle);
			// A nested type's Source is its declaring type, built recursively; a top-level type's
			// Source is its namespace chain.
			LiteTypeReferenceExpression source = definition.IsNested ? GetTypeFromDefinition(reader, definition.GetDeclaringType(), 0) : CreateNamespaceReference(reader.GetString(definition.Namespace));
			return new LiteTypeReferenceExpression(reader.GetString(definition.Name), source);
		}
		public LiteTypeReferenceExpression GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
		{
			TypeReference reference = reader.GetTypeReference(handle);
			// A resolution scope that is itself a type reference marks a nested type; any other
			// scope gives the namespace chain.
			LiteTypeReferenceExpression source = reference.ResolutionScope.Kind == HandleKind.TypeReference ? GetTypeFromReference(reader, (TypeReferenceHandle)reference.ResolutionScope, 0) : CreateNamespaceReference(reader.GetString(reference.Namespace));
			return new LiteTypeReferenceExpression(reader.GetString(reference.Name), source);
		}
		public LiteTypeReferenceExpression GetTypeFromSpecification(MetadataReader reader, EntityHandle genericContext, TypeSpecificationHandle handle, byte rawTypeKind)
		{
			// Decoding calls back into this provider with the same generic context, so parameters
			// inside the specification are named from that context.
			return reader.GetTypeSpecification(handle).DecodeSignature(this, genericContext);
		}
		public LiteTypeReferenceExpression GetPrimitiveType(PrimitiveTypeCode typeCode)
		{
			// The enum member name becomes the type name under System, so PrimitiveTypeCode.Int32
			// gives Int32 with Source System.
			return new LiteTypeReferenceExpression(typeCode.ToString(), CreateNamespaceReference("System"));
		}
		public LiteTypeReferenceExpression GetGenericInstantiation(LiteTypeReferenceExpression genericType, ImmutableArray<LiteTypeReferenceExpression> typeArguments)
		{
			// The generic type is changed in place and returned as the instantiated type.
			AddTypeArguments(genericType, typeArguments);
			return genericType;
		}
		public LiteTypeReferenceExpression GetGenericTypeParameter(EntityHandle genericContext, int index)
		{
			// A method context resolves to its declaring type; any other context must be a type
			// definition handle, since it is cast directly.
			TypeDefinitionHandle type = genericContext.Kind == HandleKind.MethodDefinition ? _Reader.GetMethodDefinition((MethodDefinitionHandle)genericContext).GetDeclaringType() : (TypeDefinitionHandle)genericContext;
			return CreateParameterReference(_Reader, _Reader.GetTypeDefinition(type).GetGenericParameters(), index);
		}
		public LiteTypeReferenceExpression GetGenericMethodParameter(EntityHandle genericContext, int index)
		{
			// The context must be a method definition handle here.
			return CreateParameterReference(_Reader, _Reader.GetMethodDefinition((MethodDefinitionHandle)genericContext).GetGenericParameters(), index);
		}
		public LiteTypeReferenceExpression GetSZArrayType(LiteTypeReferenceExpression elementType)
		{
			// A single-dimension zero-based array is recorded as an array of rank 1.
			return new LiteTypeReferenceExpression(elementType, TypeReferenceType.Array, 1);
		}
		public LiteTypeReferenceExpression GetArrayType(LiteTypeReferenceExpression elementType, ArrayShape shape)
		{
			// Only the rank is kept; the shape's sizes and lower bounds are not recorded.
			return new LiteTypeReferenceExpression(elementType, TypeReferenceType.Array, shape.Rank);
		}
		public LiteTypeReferenceExpression GetByReferenceType(LiteTypeReferenceExpression elementType)
		{
			// References and pointers carry rank 0 and wrap the element type.
			return new LiteTypeReferenceExpression(elementType, TypeReferenceType.Reference, 0);
		}
		public LiteTypeReferenceExpression GetPointerType(LiteTypeReferenceExpression elementType)
		{
			return new LiteTypeReferenceExpression(elementType, TypeReferenceType.Pointer, 0);
		}
		public LiteTypeReferenceExpression GetFunctionPointerType(MethodSignature<LiteTypeReferenceExpression> signature)
		{
			// Every function pointer is reported as System.IntPtr, and its signature is not used.
			return GetPrimitiveType(PrimitiveTypeCode.IntPtr);
		}
		public LiteTypeReferenceExpression GetModifiedType(LiteTypeReferenceExpression modifier, LiteTypeReferenceExpression unmodifiedType, bool isRequired)
		{
			// Custom modifiers are dropped, so a modified type decodes like the plain one.
			return unmodifiedType;
		}
		public LiteTypeReferenceExpression GetPinnedType(LiteTypeReferenceExpression elementType)
		{
			// Pinning is dropped as well.
			return elementType;
		}
	}
}
