using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	public static class MemberWithParametersSearcher
	{
		/// <summary>
		/// Of a method group, the methods whose parameter types are those of the delegate that the
		/// context of the expression expects; the whole group when it expects none or none fits.
		/// </summary>
		public static IElementCollection FilterByContext(ISourceTreeResolver resolver, IExpression expression, IElementCollection members)
		{
			IDelegateElement target = FindDelegateInContext(resolver, expression) as IDelegateElement;
			if (target == null)
				return members;
			IElementCollection result = new IElementCollection();
			foreach (IElement member in members)
				if (ParameterTypesMatch(resolver, ((IWithParameters)member).Parameters, target.Parameters))
					result.Add(member);
			return result.Count > 0 ? result : members;
		}

		static bool ParameterTypesMatch(ISourceTreeResolver resolver, ParameterDeclarationCollection parameters, ParameterDeclarationCollection targetParameters)
		{
			if (parameters.Count != targetParameters.Count)
				return false;
			for (int i = 0; i < parameters.Count; i++)
				if (!MemberWithParametersFilter.IsSameType(resolver, resolver.ResolveElementType(parameters[i]), resolver.ResolveElementType(targetParameters[i])))
					return false;
			return true;
		}

		/// <summary>
		/// The delegate type the context of the expression expects: the declared type of the
		/// variable it initializes, the type of what it is assigned to, the delegate it creates, or
		/// the type of the parameter of a called method it is passed to. Null for none.
		/// </summary>
		public static IElement FindDelegateInContext(ISourceTreeResolver resolver, IExpression expression)
		{
			IElement parent = expression.Parent;
			IVariableDeclarationStatement variable = parent as IVariableDeclarationStatement;
			IAssignmentExpression assignment = parent as IAssignmentExpression;
			IElement type = null;
			if (variable != null && !variable.IsImplicit)
				type = resolver.ResolveElementType(variable);
			else if (assignment != null && assignment.LeftSide != expression)
				type = resolver.ResolveExpression(assignment.LeftSide);
			else if (parent is IObjectCreationExpression)
				type = resolver.ResolveExpression((IExpression)parent);
			else if (parent is IMethodCallExpression || parent is IMethodCallStatement)
				type = FindParameterType(resolver, ((IWithSource)parent).Source, ((IWithArguments)parent).Args, expression);
			return type as IDelegateElement;
		}

		/// <summary>
		/// The first delegate type among the types of the parameter that takes the argument in the
		/// methods the call may reach.
		/// </summary>
		static IElement FindParameterType(ISourceTreeResolver resolver, IExpression method, IExpressionCollection arguments, IExpression argument)
		{
			int index = 0;
			while (index < arguments.Count && arguments[index] != argument)
				index++;
			IElementCollection candidates = resolver.FindMethodDeclarations(method, false);
			if (index == arguments.Count || candidates == null)
				return null;
			foreach (IElement candidate in candidates)
			{
				ParameterDeclarationCollection parameters = ParamsCountAndDirectionFilter.GetParameters(candidate);
				// An extension method called on its receiver takes the receiver first.
				int shift = candidate is IMethodElement && ((IMethodElement)candidate).IsExtensionMethod && parameters.Count > arguments.Count ? 1 : 0;
				IElement type = index + shift < parameters.Count ? resolver.ResolveElementType(parameters[index + shift]) : null;
				if (type is IDelegateElement)
					return type;
			}
			return null;
		}
	}
}
