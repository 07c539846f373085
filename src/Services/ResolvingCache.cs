/*
 * Memoizes resolver results in four dictionaries, each with its own Contains, Get and Add. Get
 * returns null both for a missing key and for a stored null, so callers test Contains first to
 * tell the two apart. Add overwrites an existing entry instead of throwing.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What a resolver has found, while the caller keeps this cache: module members by parent, name
	/// and case rule; resolved elements and method groups by expression (the instance); assembly
	/// elements by full signature. A stored null counts as found.
	/// </summary>
	public class ResolvingCache : IResolvingCache
	{
		/// <summary>
		/// Keys compare by reference, so two distinct expressions or parents that are equal by
		/// value still get separate entries.
		/// </summary>
		Dictionary<IElement, HybridObjectStorage> _ModuleMembers = new Dictionary<IElement, HybridObjectStorage>(ReferenceEqualityComparer.Instance);
		Dictionary<IExpression, IElement> _ResolvedElements = new Dictionary<IExpression, IElement>(ReferenceEqualityComparer.Instance);
		Dictionary<IExpression, IElement> _ResolvedMethodGroups = new Dictionary<IExpression, IElement>(ReferenceEqualityComparer.Instance);
		/// <summary>
		/// Signatures use the default string comparer, so signatures that differ only in case are
		/// kept apart.
		/// </summary>
		Dictionary<string, IElement> _MetaDataElements = new Dictionary<string, IElement>();

		public bool ContainsModuleMembers(IElement parent, string name, bool caseSensitive)
		{
			HybridObjectStorage members;
			// An unknown parent gives false without touching any storage; the storage is passed
			// the inverse of caseSensitive.
			return _ModuleMembers.TryGetValue(parent, out members) && members.Contains(name, !caseSensitive);
		}
		public IElementCollection GetModuleMembers(IElement parent, string name, bool caseSensitive)
		{
			HybridObjectStorage members;
			return _ModuleMembers.TryGetValue(parent, out members) ? (IElementCollection)members.Get(name, !caseSensitive) : null;
		}
		public void AddModuleMembers(IElement parent, string name, bool caseSensitive, IElementCollection members)
		{
			HybridObjectStorage storage;
			// A parent's storage is created on its first Add and reused for every later name under
			// it.
			if (!_ModuleMembers.TryGetValue(parent, out storage))
			{
				storage = new HybridObjectStorage();
				_ModuleMembers.Add(parent, storage);
			}
			storage.Add(name, members, !caseSensitive);
		}
		public bool ContainsResolvedElement(IExpression expression)
		{
			return _ResolvedElements.ContainsKey(expression);
		}
		public IElement GetResolvedElement(IExpression expression)
		{
			return _ResolvedElements.GetValueOrDefault(expression);
		}
		public void AddResolvedElement(IExpression expression, IElement element)
		{
			_ResolvedElements[expression] = element;
		}
		public bool ContainsMetaDataElement(string fullSignature)
		{
			return _MetaDataElements.ContainsKey(fullSignature);
		}
		public IElement GetMetaDataElement(string fullSignature)
		{
			return _MetaDataElements.GetValueOrDefault(fullSignature);
		}
		public void AddMetaDataElement(string fullSignature, IElement element)
		{
			_MetaDataElements[fullSignature] = element;
		}
		public bool ContainsResolvedMethodGroup(IExpression expression)
		{
			return _ResolvedMethodGroups.ContainsKey(expression);
		}
		public IElement GetResolvedMethodGroup(IExpression expression)
		{
			return _ResolvedMethodGroups.GetValueOrDefault(expression);
		}
		public void AddResolvedMethodGroup(IExpression expression, IElement element)
		{
			_ResolvedMethodGroups[expression] = element;
		}
	}
}
