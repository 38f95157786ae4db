/*
 * Builds a static registry, keyed by type, that says how each skill data class and each basic
 * value type is wrapped in an ObjectHandler, edited and written back. GetObjectInfo resolves a
 * type to its ObjectInfo, and any List<T> resolves to one shared list entry. The generate delegate
 * wraps an existing object or a fresh default. The apply delegate takes string actions such as
 * Set, Add, Delete, Target and Remove. The compile delegate copies handler state back into the
 * wrapped object, and compound types read each named attribute through CompileAndGetAttribute and
 * unwrap list attributes with ListGenerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static InfiniteCave.ObjectInfo;
using InfiniteCave.GameData;

namespace InfiniteCave
{
	class ObjectInfo
	{
        /// <summary>
        /// Wraps original in a handler under parent; every registered generator substitutes a
        /// default object when original is null.
        /// </summary>
        public delegate ObjectHandler ObjectGenerate(object original, ObjectHandler parent);
        /// <summary>
        /// Writes the handler's edited state into its wrapped object in place.
        /// </summary>
        public delegate void ObjectCompile(ObjectHandler handler);
        /// <summary>
        /// Performs a named edit with a string argument. The list entry returns an element handler
        /// for a Target on compound elements so the caller can keep editing there; every other case
        /// shown returns null.
        /// </summary>
        public delegate ObjectHandler ObjectApply(ObjectHandler handler, string action, string value);

        /// <summary>
        /// Open List&lt;&gt; definition, the single key under which every List&lt;T&gt; is
        /// registered.
        /// </summary>
        public static Type GenericListType = typeof(List<object>).GetGenericTypeDefinition();
        /// <summary>
        /// Filled once during type initialization; nothing shown adds entries later.
        /// </summary>
        private static Dictionary<Type, ObjectInfo> knownObjectInfos = GenerateObjectInfo();

        /// <summary>
        /// Turns a list attribute of element handlers back into a typed list that can be assigned
        /// to a data class property.
        /// </summary>
        private class ListGenerator<T>
        {
            /// <summary>
            /// Expects a List&lt;ObjectHandler&gt; and unwraps each handler's wrappedObject in
            /// order, casting it to T. Any other argument, or a wrapped value of another type,
            /// throws InvalidCastException. An empty list yields an empty List&lt;T&gt;.
            /// </summary>
            public static List<T> GenerateList(object list)
            {
                List<ObjectHandler> newList = (List<ObjectHandler>)list;
                List<T> generatedList = new List<T>();
                foreach (var entry in newList)
                {
                    generatedList.Add((T)entry.wrappedObject);
                }

                return generatedList;
            }
        }

        public static ObjectInfo GetObjectInfo(Type t)
        {
            // Closed generic types collapse to their definition, so List<ActiveSkill> and
            // List<string> both get the GenericListType entry. A type that is not registered makes
            // the indexer throw KeyNotFoundException.
            return knownObjectInfos[t.IsGenericType ? t.GetGenericTypeDefinition() : t];
        }

		/// <summary>
		/// True for string, bool, int and lists. When a list's element type is basic, Target keeps
		/// an index for later edits instead of returning the element's handler.
		/// </summary>
		public bool basic = false;
		/// <summary>
		/// Attribute names, parallel by index to attributeTypes; the basic entries leave both lists
		/// empty.
		/// </summary>
		public List<string> attributes;
		public List<System.Type> attributeTypes;
        public ObjectGenerate generate;
        public ObjectCompile compile;
        public ObjectApply apply;

        /// <summary>
        /// Starts both attribute lists empty so the basic entries need not set them.
        /// </summary>
        public ObjectInfo()
        {
            this.attributes = new List<string>();
            this.attributeTypes = new List<System.Type>();
        }

        /// <summary>
        /// Pairs keys[i] with values[i]. Mismatched lengths throw before anything is added, and a
        /// repeated key makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<string, Type> GenerateDictionary(string[] keys, Type[] values)
        {
            Dictionary<string, Type> dict = new Dictionary<string, Type>();
            if (keys.Length != values.Length)
            {
                throw new Exception("Parameters keys and values are not the same length!");
            }
            for (int i = 0; i < keys.Length; i++)
            {
                dict.Add(keys[i], values[i]);
            }

            return dict;
        }

        /// <summary>
        /// Returns an array of the given length with every slot set to -1; a length of zero yields
        /// an empty array.
        /// </summary>
        private static int[] GenerateTargets(int length)
        {
            int[] targets = new int[length];
            for(int i = 0; i < length; i++)
            {
                targets[i] = -1;
            }

            return targets;
        }

        /// <summary>
        /// A duplicate key here would make Dictionary.Add throw while the static field initializes,
        /// which surfaces as a TypeInitializationException on first use of ObjectInfo.
        /// </summary>
        private static Dictionary<Type, ObjectInfo> GenerateObjectInfo()
        {
            Dictionary<Type, ObjectInfo> dict = new Dictionary<Type, ObjectInfo>();

            // The names in attributes must match the strings read in compile and line up by index
            // with attributeTypes. A Skill has no edits of its own, so apply ignores every action
            // and returns null.
            dict.Add(typeof(Skill),
                new ObjectInfo()
                {
                    basic = false,
                    attributes = new List<string> { "Description", "Tags", "UsableOutsideCombat", "ActiveSkills", "SkillEffects" },
                    attributeTypes = new List<Type> { typeof(string), typeof(string), typeof(bool), typeof(List<ActiveSkill>), typeof(List<SkillEffect>) },
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? new Skill(), parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => {
                        // The casts unbox or convert by reference, so each attribute must come
                        // back as exactly the listed type; a boxed int where a bool is expected
                        // throws InvalidCastException.
                        var skill = (Skill)handler.wrappedObject;
                        skill.Description = (string)handler.CompileAndGetAttribute("Description");
                        skill.Tags = (string)handler.CompileAndGetAttribute("Tags");
                        skill.UsableOutsideCombat = (bool)handler.CompileAndGetAttribute("UsableOutsideCombat");
                        // List attributes arrive as lists of element handlers and are unwrapped
                        // into new typed lists, which replace whatever lists the Skill held.
                        skill.ActiveSkills = ListGenerator<ActiveSkill>.GenerateList(handler.CompileAndGetAttribute("ActiveSkills"));
                        skill.SkillEffects = ListGenerator<SkillEffect>.GenerateList(handler.CompileAndGetAttribute("SkillEffects"));
                    }),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) => null)
                }
            );

            dict.Add(typeof(ActiveSkill),
                new ObjectInfo()
                {
                    basic = false,
                    attributes = new List<string> { "Name", "Description", "ActionText", "Tags", "Cost", "Prerequisite", "TargetTypes", "SkillScript" },
                    attributeTypes = new List<Type> { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(List<string>), typeof(List<string>), typeof(List<string>) },
                    generate = (object original, ObjectHandler parent) =>
                    {
                        // A fresh ActiveSkill is linked to the Skill that parent wraps; a supplied
                        // original keeps whatever OriginSkill it already has.
                        object generated = original ?? new ActiveSkill();
                        if(original == null)
                        {
                            ((ActiveSkill)generated).OriginSkill = (Skill)parent.wrappedObject;
                        }
                        return new ObjectHandler(generated, parent);
                    },
                    compile = (ObjectHandler handler) => {
                        // Compound types share this pattern: cast the wrapped object, then assign
                        // each attribute read back from the handler.
                        var skill = (ActiveSkill)handler.wrappedObject;
                        skill.Name = (string)handler.CompileAndGetAttribute("Name");
                        skill.Description = (string)handler.CompileAndGetAttribute("Description");
                        skill.ActionText = (string)handler.CompileAndGetAttribute("ActionText");
                        skill.Tags = (string)handler.CompileAndGetAttribute("Tags");
                        skill.Cost = (string)handler.CompileAndGetAttribute("Cost");
                        // The three string lists become List<string> values built from the element
                        // values; an element whose wrapped value is not a string throws on the
                        // cast in ListGenerator.
                        skill.Prerequisite = ListGenerator<string>.GenerateList(handler.CompileAndGetAttribute("Prerequisite"));
                        skill.TargetTypes = ListGenerator<string>.GenerateList(handler.CompileAndGetAttribute("TargetTypes"));
                        skill.SkillScript = ListGenerator<string>.GenerateList(handler.CompileAndGetAttribute("SkillScript"));
                    },
                    apply = (ObjectHandler handler, string action, string value) => null
                }
            );

            dict.Add(typeof(SkillEffect),
                new ObjectInfo()
                {
                    basic = false,
                    attributes = new List<string> { "Name", "HasBattleDescription", "Description", "Tags", "UseOriginalSpeed", "ResponseEffects", "SkillModifiers", "StatEffects", "DeltaEffects", "ControlEffects" },
                    attributeTypes = new List<Type> { typeof(string), typeof(bool), typeof(string), typeof(string), typeof(bool), typeof(List<ResponseEffect>), typeof(List<SkillModifier>), typeof(List<StatEffect>), typeof(List<DeltaEffect>), typeof(List<ControlEffect>) },
                    generate = (object original, ObjectHandler parent) =>
                    {
                        // The origin link works as it does for ActiveSkill: only a newly created
                        // effect takes OriginSkill from parent.
                        object generated = original ?? new SkillEffect();
                        if (original == null)
                        {
                            ((SkillEffect)generated).OriginSkill = (Skill)parent.wrappedObject;
                        }
                        return new ObjectHandler(generated, parent);
                    },
                    compile = (ObjectHandler handler) => {
                        var effect = (SkillEffect)handler.wrappedObject;
                        effect.Name = (string)handler.CompileAndGetAttribute("Name");
                        // HasBattleDescription and UseOriginalSpeed unbox as bool; the bool entry
                        // starts a fresh value at false.
                        effect.HasBattleDescription = (bool)handler.CompileAndGetAttribute("HasBattleDescription");
                        effect.Description = (string)handler.CompileAndGetAttribute("Description");
                        effect.Tags = (string)handler.CompileAndGetAttribute("Tags");
                        effect.UseOriginalSpeed = (bool)handler.CompileAndGetAttribute("UseOriginalSpeed");
                        // Each of the five effect lists is unwrapped into a new typed list with
                        // its elements in handler order.
                        effect.ResponseEffects = ListGenerator<ResponseEffect>.GenerateList(handler.CompileAndGetAttribute("ResponseEffects"));
                        effect.SkillModifiers = ListGenerator<SkillModifier>.GenerateList(handler.CompileAndGetAttribute("SkillModifiers"));
                        effect.StatEffects = ListGenerator<StatEffect>.GenerateList(handler.CompileAndGetAttribute("StatEffects"));
                        effect.DeltaEffects = ListGenerator<DeltaEffect>.GenerateList(handler.CompileAndGetAttribute("DeltaEffects"));
                        effect.ControlEffects = ListGenerator<ControlEffect>.GenerateList(handler.CompileAndGetAttribute("ControlEffects"));
                    },
                    apply = (ObjectHandler handler, string action, string value) => null
                }
            );

            dict.Add(typeof(ResponseEffect),
                new ObjectInfo()
                {
                    basic = false,
                    attributes = new List<string> { "Name", "Priority", "PreReqs", "Response" },
                    attributeTypes = new List<Type> { typeof(string), typeof(int), typeof(List<string>), typeof(string) },
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? new ResponseEffect(), parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => {
                        var response = (ResponseEffect)handler.wrappedObject;
                        response.Name = (string)handler.CompileAndGetAttribute("Name");
                        // Priority unboxes as int; the int entry starts a fresh value at 0.
                        response.Priority = (int)handler.CompileAndGetAttribute("Priority");
                        response.PreReqs = ListGenerator<string>.GenerateList(handler.CompileAndGetAttribute("PreReqs"));
                        response.Response = (string)handler.CompileAndGetAttribute("Response");
                    }),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) => null)
                }
            );

            // Holds scalar fields plus Expressions and Response, which are both string lists.
            dict.Add(typeof(SkillModifier),
                new ObjectInfo()
                {
                    basic = false,
                    attributes = new List<string> { "Name", "Targets", "Priority", "Pattern", "Expressions", "Response" },
                    attributeTypes = new List<Type> { typeof(string), typeof(string), typeof(int), typeof(string), typeof(List<string>), typeof(List<string>) },
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? new SkillModifier(), parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => {
                        var mod = (SkillModifier)handler.wrappedObject;
                        mod.Name = (string)handler.CompileAndGetAttribute("Name");
                        mod.Targets = (string)handler.CompileAndGetAttribute("Targets");
                        mod.Priority = (int)handler.CompileAndGetAttribute("Priority");
                        mod.Pattern = (string)handler.CompileAndGetAttribute("Pattern");
                        mod.Expressions = ListGenerator<string>.GenerateList(handler.CompileAndGetAttribute("Expressions"));
                        mod.Response = ListGenerator<string>.GenerateList(handler.CompileAndGetAttribute("Response"));
                    }),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) => null)
                }
            );

            dict.Add(typeof(StatEffect),
                new ObjectInfo()
                {
                    basic = false,
                    attributes = new List<string> { "Name", "Priority", "Targets", "Effects" },
                    attributeTypes = new List<Type> { typeof(string), typeof(int), typeof(string), typeof(List<string>) },
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? new StatEffect(), parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => {
                        var effect = (StatEffect)handler.wrappedObject;
                        effect.Name = (string)handler.CompileAndGetAttribute("Name");
                        effect.Priority = (int)handler.CompileAndGetAttribute("Priority");
                        effect.Targets = (string)handler.CompileAndGetAttribute("Targets");
                        effect.Effects = ListGenerator<string>.GenerateList(handler.CompileAndGetAttribute("Effects"));
                    }),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) => null)
                }
            );

            // Rate is typed as string here, not as a number, matching its attributeTypes entry.
            dict.Add(typeof(DeltaEffect),
                new ObjectInfo()
                {
                    basic = false,
                    attributes = new List<string> { "Name", "Targets", "Rate", "Script" },
                    attributeTypes = new List<Type> { typeof(string), typeof(string), typeof(string), typeof(List<string>) },
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? new DeltaEffect(), parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => {
                        var delta = (DeltaEffect)handler.wrappedObject;
                        delta.Name = (string)handler.CompileAndGetAttribute("Name");
                        delta.Targets = (string)handler.CompileAndGetAttribute("Targets");
                        delta.Rate = (string)handler.CompileAndGetAttribute("Rate");
                        delta.Script = ListGenerator<string>.GenerateList(handler.CompileAndGetAttribute("Script"));
                    }),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) => null)
                }
            );

            // ControlEffect has no list attributes, so its compile needs no ListGenerator.
            dict.Add(typeof(ControlEffect),
                new ObjectInfo()
                {
                    basic = false,
                    attributes = new List<string> { "Name", "Targets", "TargetRestriction", "SkillTagRestriction", "Randomize" },
                    attributeTypes = new List<Type> { typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) },
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? new ControlEffect(), parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => {
                        var effect = (ControlEffect)handler.wrappedObject;
                        effect.Name = (string)handler.CompileAndGetAttribute("Name");
                        effect.Targets = (string)handler.CompileAndGetAttribute("Targets");
                        effect.TargetRestriction = (string)handler.CompileAndGetAttribute("TargetRestriction");
                        effect.SkillTagRestriction = (string)handler.CompileAndGetAttribute("SkillTagRestriction");
                        effect.Randomize = (bool)handler.CompileAndGetAttribute("Randomize");
                    }),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) => null)
                }
            );

            // Strings are edited as a list of segments in handler.data and joined on compile.
            dict.Add(typeof(string),
                new ObjectInfo()
                {
                    basic = true,
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? "", parent)),
                    compile = new ObjectCompile((ObjectHandler handler) =>
                    {
                        // Until apply has created data, the wrapped string stays as generated.
                        // Once data exists, the value is rebuilt by joining its segments in order:
                        // for example, ["Deal ", "5 damage"] compiles to "Deal 5 damage".
                        if (handler.data != null)
                        {
                            handler.wrappedObject = "";
                            foreach (var entry in handler.data)
                            {
                                // wrappedObject is typed object, so += concatenates the segment
                                // onto the string.
                                handler.wrappedObject += entry;
                            }
                        }
                    }),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) =>
                    {
                        // The first edit seeds data with the current value as its only segment, so
                        // later edits build on the existing text.
                        if (handler.data == null)
                        {
                            handler.data = new List<string>();
                            handler.data.Add((string)handler.wrappedObject);
                        }
                        switch (action)
                        {
                            case "Set":
                                // Set replaces only the last segment; for example, data ["a","b"]
                                // with Set "c" becomes ["a","c"].
                                handler.data[handler.data.Count - 1] = value;
                                break;
                            case "Add":
                                // Add starts a new segment after the others, which is joined
                                // without a separator.
                                handler.data.Add(value);
                                break;
                            case "Delete":
                                // Delete drops the last segment; if that empties data, an empty
                                // segment is put back so that a later Set still has an element at
                                // Count - 1.
                                handler.data.RemoveAt(handler.data.Count - 1);
                                if (handler.data.Count == 0)
                                {
                                    handler.data.Add("");
                                }
                                break;
                        }
                        // Other actions change nothing, and a string never hands back a handler.
                        return null;
                    })
                }
            );

            // Only Set changes a bool. Compile has nothing to do because wrappedObject holds the
            // value directly.
            dict.Add(typeof(bool),
                new ObjectInfo()
                {
                    basic = true,
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? false, parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => { } ),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) => {
                        if(action == "Set")
                        {
                            // TryParse accepts "true" or "false" in any letter case. Any other
                            // text leaves parsedValue false, so the value becomes false rather
                            // than staying as it was.
                            bool.TryParse(value, out bool parsedValue);
                            handler.wrappedObject = parsedValue;
                        }
                        return null;
                    })
                }
            );

            dict.Add(typeof(int),
                new ObjectInfo()
                {
                    basic = true,
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original ?? 0, parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => { }),
                    apply = (ObjectHandler handler, string action, string value) => {
                        // Set parses a replacement, and Add adds a parsed amount: for example, 3
                        // followed by Add "4" gives 7. Text that is not a number makes int.Parse
                        // throw FormatException before the value is changed, and other actions are
                        // ignored.
                        switch(action)
                        {
                            case "Set":
                                handler.wrappedObject = int.Parse(value);
                                break;
                            case "Add":
                                handler.wrappedObject = (int)handler.wrappedObject + int.Parse(value);
                                break;
                            default:
                                break;
                        }
                        return null;
                    }
                }
            );

            dict.Add(GenericListType,
                new ObjectInfo()
                {
                    basic = true,
                    // An existing list keeps its entries, each wrapped with the list's parent as a
                    // Target adds them.
                    generate = new ObjectGenerate((object original, ObjectHandler parent) => new ObjectHandler(original == null ? new List<ObjectHandler>() : ((System.Collections.IEnumerable)original).Cast<object>().Select(entry => GetObjectInfo(entry.GetType()).generate(entry, parent)).ToList(), parent)),
                    compile = new ObjectCompile((ObjectHandler handler) => {
                        // subType is the element type recorded on the handler. Each element is
                        // compiled with that type's compile, so string elements are rebuilt from
                        // their segments and compound elements are filled from their attributes.
                        var info = GetObjectInfo(handler.subType);
                        foreach (var entry in (List<ObjectHandler>)handler.wrappedObject)
                        {
                            info.compile(entry);
                        }
                    }),
                    apply = new ObjectApply((ObjectHandler handler, string action, string value) => {
                        // Edits run on the list of element handlers that generate built.
                        var list = (List<ObjectHandler>)handler.wrappedObject;
                        int target;
                        switch (action)
                        {
                            case "Target":
                                // An empty value targets the next free index. Only an existing
                                // index or exactly Count is accepted: with 2 elements, "" and "2"
                                // both append a third element, "1" selects the second, and "3"
                                // throws.
                                target = string.IsNullOrEmpty(value) ? list.Count : int.Parse(value);
                                if (!(list.Count < target))
                                {
                                    if (list.Count == target)
                                    {
                                        // The new element is generated with the list's own parent,
                                        // not the list handler. ActiveSkill and SkillEffect cast
                                        // parent.wrappedObject to Skill, so those lists must hang directly
                                        // under a Skill handler.
                                        list.Add(GetObjectInfo(handler.subType).generate(null, handler.parent));
                                    }
                                    // Basic elements are edited later through the default branch
                                    // at the stored index. Compound elements return their own
                                    // handler, so the caller sends further actions there.
                                    if (GetObjectInfo(handler.subType).basic)
                                    {
                                        handler.target = target;
                                        break;
                                    }
                                    else
                                    {
                                        return list[target];
                                    }
                                }
                                else
                                {
                                    throw new Exception("List target does not exist or is not the next sequentially.");
                                }
                            case "Remove":
                                // An empty value removes the last element: with 3 elements, ""
                                // removes index 2, "0" removes the first, and "5" throws.
                                target = string.IsNullOrEmpty(value) ? list.Count - 1 : int.Parse(value);
                                if (list.Count > target)
                                {
                                    list.RemoveAt(target);
                                    // A removal at or below the current target moves it back one
                                    // place, so it keeps the element it pointed at (or the one
                                    // before a removed target). Removing index 0 while it is
                                    // targeted keeps target 0, the element after it.
                                    if (handler.target >= target && handler.target > 0)
                                    {
                                        handler.target--;
                                    }
                                }
                                else
                                {
                                    throw new Exception("Removal target does not exist.");
                                }
                                break;
                            default:
                                // Any other action is forwarded to the element at the stored
                                // target. For example, after Target "" on an int list appends a 0,
                                // Add "5" reaches that element's int apply and makes it 5.
                                list[handler.target].Apply(action, value);
                                break;
                        }
                        return null;
                    })
                }
            );

            // The finished map becomes knownObjectInfos and is never modified afterward by the
            // code shown.
            return dict;
        }
	}
}
