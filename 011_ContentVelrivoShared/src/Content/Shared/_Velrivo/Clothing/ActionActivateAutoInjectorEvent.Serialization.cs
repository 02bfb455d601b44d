/*
 * Serialization support for an instant action event that declares no data fields of its own, so
 * every operation delegates to InstantActionEvent and handles only inherited fields. The untyped
 * and base-typed Copy overloads cast their target to this type and route into the typed Copy. That
 * method and Read both work the same way: a null target gets a fresh instance from a private
 * constructor, while an existing target has the base fields copied or read into it and is then
 * cast back. Write, AreEqual, Validate and GetFieldDefinitions forward straight to the base.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using JetBrains.Annotations;
using Robust.Shared.Enums;
using Robust.Shared.IoC;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Manager.Result;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Sequence;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;
using Robust.Shared.Utility;
using Content.Shared.Actions;

namespace Content.Shared._Velrivo.Clothing
{
    /// <summary>
    /// Sealed and without its own data fields, so two instances differ only in what
    /// InstantActionEvent holds.
    /// </summary>
    public sealed class ActionActivateAutoInjectorEvent : Content.Shared.Actions.InstantActionEvent, Robust.Shared.Serialization.ISerializationGenerated<Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent>
    {
        public ActionActivateAutoInjectorEvent()
        {
        }

        /// <summary>
        /// Copy constructor used by the typed Copy when its target is null; the base constructor
        /// copies every inherited field from source, so the body stays empty.
        /// </summary>
        [Obsolete("Used only in serialization source generation internally")]
        private ActionActivateAutoInjectorEvent(ISerializationGeneratedCopy ISerializationGeneratedCopy, Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent source, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(ISerializationGeneratedCopy, (Content.Shared.Actions.InstantActionEvent)source, serialization, hookCtx, context)
        {
        }

        /// <summary>
        /// Read constructor used by Read when its target is null; the base constructor fills the
        /// inherited fields from the mapping node.
        /// </summary>
        [Obsolete("Used only in serialization source generation internally")]
        private ActionActivateAutoInjectorEvent(ISerializationGeneratedRead ISerializationGeneratedRead, MappingDataNode mappingDataNode, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(ISerializationGeneratedRead, mappingDataNode, serialization, hookCtx, context)
        {
        }

        /// <summary>
        /// Returns a new empty instance, with no fields copied from this one.
        /// </summary>
        [Obsolete("Use ISerializationManager.CreateCopy instead")]
        public sealed override Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent Instantiate()
        {
            return new Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent();
        }

        public static Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent StaticInstantiate()
        {
            return new Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent();
        }

        /// <summary>
        /// Same factory as StaticInstantiate, typed as object for callers that need an untyped
        /// creator.
        /// </summary>
        public static object StaticInstantiateObject()
        {
            return Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent.StaticInstantiate();
        }

        /// <summary>
        /// The cast throws InvalidCastException if target is a different InstantActionEvent
        /// subtype; a null target casts to null, so the typed Copy allocates a new instance.
        /// </summary>
        public sealed override void Copy(ref Content.Shared.Actions.InstantActionEvent target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = default)
        {
            var src = (Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent)(object)target;
            this.Copy(ref src, serialization, hookCtx, context);
            // Writing src back is needed because the typed Copy may replace a null reference with
            // a new object, and the caller must see it.
            target = src;
        }

        public sealed override void Copy(ref Content.Shared.Actions.BaseActionEvent target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = default)
        {
            var src = (Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent)target;
            this.Copy(ref src, serialization, hookCtx, context);
            target = src;
        }

        public sealed override void Copy(ref object target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = default)
        {
            var src = (Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent)target;
            this.Copy(ref src, serialization, hookCtx, context);
            target = src;
        }

        /// <summary>
        /// A null target gets a new instance through the copy constructor, and the early return
        /// skips TryCustomCopy. A non-null target keeps its identity and receives the base fields.
        /// </summary>
        public void Copy([NotNull] ref Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent? target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = default)
        {
            if (target == null)
            {
                target = new Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent(default(ISerializationGeneratedCopy), this, serialization, hookCtx, context);
                return;
            }
            // Goes through object because the base Copy takes its reference typed as
            // InstantActionEvent.
            var _tempTarget = (Content.Shared.Actions.InstantActionEvent)(object)target!;
            base.Copy(ref _tempTarget, serialization, hookCtx, context);
            target = (Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent)(object)_tempTarget!;
            // Runs after the base fields are in place, so any custom copy registered for this type
            // sees a fully copied target; false is passed for its flag.
            serialization.TryCustomCopy(this, ref target, hookCtx, false, context);
        }

        /// <summary>
        /// Builds a new instance from the node when target is null; otherwise reads the inherited
        /// fields into the existing object. Unlike Copy, context is not nullable here.
        /// </summary>
        public static void Read([NotNull] ref Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent? target, MappingDataNode mappingDataNode, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext context)
        {
            if (target == null)
            {
                target = new Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent(default(ISerializationGeneratedRead), mappingDataNode, serialization, hookCtx, context);
                return;
            }
            var _tempTarget = (Content.Shared.Actions.InstantActionEvent)(object)target!;
            Content.Shared.Actions.InstantActionEvent.Read(ref _tempTarget, mappingDataNode, serialization, hookCtx, context);
            target = (Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent)(object)_tempTarget!;
        }

        /// <summary>
        /// Only the inherited fields are written, since this type adds none.
        /// </summary>
        public static void Write(Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent obj, MappingDataNode mapping, ISerializationManager serialization, ISerializationContext? context, bool alwaysWrite, ImmutableDictionary<string, object?>? defaultValues)
        {
            Content.Shared.Actions.InstantActionEvent.Write((Content.Shared.Actions.InstantActionEvent)obj, mapping, serialization, context, alwaysWrite, defaultValues);
        }

        /// <summary>
        /// Two instances count as equal exactly when their inherited fields are equal; there is
        /// nothing else to compare.
        /// </summary>
        public static bool AreEqual(Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent left, Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent right, ISerializationManager serialization, ISerializationContext? context = default)
        {
            if (!Content.Shared.Actions.InstantActionEvent.AreEqual((Content.Shared.Actions.InstantActionEvent)left, (Content.Shared.Actions.InstantActionEvent)right, serialization, context)) return false;
            return true;
        }

        public static void Validate(Dictionary<string, ValidationNode> nodes, MappingDataNode node, ISerializationManager serialization, ISerializationContext? context = default)
        {
            Content.Shared.Actions.InstantActionEvent.Validate(nodes, node, serialization, context);
        }

        /// <summary>
        /// The incoming instance and fieldsParsed are both ignored. A fresh instance and an empty
        /// array go to the base, so the result lists only inherited field definitions.
        /// </summary>
        public static void GetFieldDefinitions([NotNull] Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent? instance, List<DataFieldDefinition> fields, string[]? fieldsParsed = default)
        {
            // Replaces the parameter, so a null argument is fine and the caller's object is never
            // inspected.
            instance = Content.Shared._Velrivo.Clothing.ActionActivateAutoInjectorEvent.StaticInstantiate();
            Content.Shared.Actions.InstantActionEvent.GetFieldDefinitions((Content.Shared.Actions.InstantActionEvent)instance, fields, Array.Empty<string>());
        }

    }
}
