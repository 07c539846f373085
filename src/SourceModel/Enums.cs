/*
 * Enumerations that tag the parsed source model: operator kinds, literal types, element kinds,
 * member visibility, type-reference shapes and how an argument is passed.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public enum BinaryOperatorType
	{
		Add,
		Subtract,
		Multiply,
		Divide,
		Modulus,
		GreaterThan,
		GreaterThanOrEqual,
		IdentityEquality,
		IdentityInequality,
		LessThan,
		LessThanOrEqual
	}
	public enum UnaryOperatorType
	{
		PointerDereference,
		AddressOf,
		UnaryPlus,
		UnaryNegation,
		Complement,
		Increment,
		Decrement
	}
	public enum PrimitiveType
	{
		Bool,
		/// <summary>
		/// Boolean shares Bool's value, so both names compare equal, and Integer takes the next
		/// value after them.
		/// </summary>
		Boolean = Bool,
		Integer,
		Object,
		String,
		Char,
		SByte,
		Byte,
		Short,
		UShort,
		UInteger,
		Long,
		ULong,
		Single,
		/// <summary>
		/// Float is an alias with Single's value, so Double follows it with no value skipped.
		/// </summary>
		Float = Single,
		Double,
		Decimal,
		DateTime,
		Null
	}
	public enum AttributeSyffixAppendOptions
	{
		DoNotAppend,
		AppendIfAbsent,
		Always
	}
	public enum LanguageElementType
	{
		Unknown,
		Project,
		SourceFile,
		Namespace,
		NamespaceReference,
		ExternDirective,
		Class,
		Struct,
		Interface,
		Enum,
		Module,
		Delegate,
		Method,
		MethodPrototype,
		Property,
		Event,
		Variable,
		Const,
		Volatile,
		ConstVolatile,
		Parameter,
		EnumElement,
		Attribute,
		TypeParameter,
		TypeParameterConstraint,
		Statement,
		With,
		Expression,
		ObjectCreationExpression,
		QueryExpression,
		Page,
		HtmlElement,
		HtmlAttribute
	}
	public enum MemberVisibility
	{
		Internal,
		Private,
		Public,
		Published,
		Protected,
		ProtectedInternal
	}
	public enum InitializerTarget
	{
		ThisClass,
		Ancestor
	}
	public enum TypeReferenceType
	{
		Simple,
		Array,
		Pointer,
		Reference,
		Nullable,
		Property
	}
	public enum ArgumentDirection
	{
		In,
		Ref,
		Out,
		ParamArray
	}
}
