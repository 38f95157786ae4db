/*
 * Builds skills procedurally from a SkillSpace definition. GenerateBasis rolls how many pieces
 * each variable fragment gets. GenerateName picks name parts whose conditions hold for that basis.
 * GenerateSkill runs the creation scripts of the constant fragments and the active variable
 * fragments in ascending priority order, feeding each script line into a stack of ObjectHandlers
 * around a new Skill. tokenStringize expands the $-placeholders and $calculate blocks in those
 * lines. A Random seeded from the caller's seed drives the rolls in GenerateBasis and
 * GenerateName, so the same seed reproduces the same result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using InfiniteCave.GameData;
using System.Globalization;

namespace InfiniteCave{
    class SkillGenerator{

        public static Skill GenerateItemSkill(SkillSpace space, int seed, int level){
            // With a null basis, GenerateSkill skips every variable fragment, so only the constant
            // fragments shape the item skill.
            return GenerateSkill(null, space, "", level);
        }

        public static SkillBasis GenerateBasis(SkillSpace space, int seed){
            // Holds one list per variable category, with one piece count per fragment in that
            // category.
            List<int>[] skillFrags = new List<int>[space.Variable.Length];
            for(int c = 0; c < space.Variable.Length; c++){
                List<double> weights = new List<double>(space.WeightConstants[c]);
                List<int> frags = new List<int>();
                for(int i = 0; i < space.Variable[c].Length; i++){
                    frags.Add(0);
                }
                // The generator is re-created from the seed for every category, so each category's
                // rolls depend only on the seed and its own weights.
                Random rand = new Random(seed);
                for(int i = 0; i < space.VariablePieces[c]; i++){
                    double totalWeight = 0;
                    foreach(double w in weights){
                        totalWeight += w;
                    }
                    double choice = rand.NextDouble() * totalWeight;
                    int j = 0;
                    // This is a roulette-wheel pick that stops one short of the end, so any
                    // leftover choice lands on the last fragment. For weights [1,3] and choice
                    // 2.5: 2.5 is not below 1, so it becomes 1.5, the loop ends and j is 1.
                    for(j = 0; j < weights.Count - 1; j++){
                        if(choice < weights[j]){
                            break;
                        }else{
                            choice -= weights[j];
                        }
                    }
                    frags[j] = frags[j] + 1;
                    // A positive Stickyness makes the chosen fragment likelier to be chosen again.
                    // A negative one instead raises every other fragment that is not yet at its
                    // max level, which spreads the pieces out.
                    if(space.Stickyness[c] > 0){
                        weights[j] += space.WeightScalars[c][j];
                    }else if(space.Stickyness[c] < 0){
                        for(int k = 0; k < weights.Count; k++){
                            if(j != k && frags[k] != space.MaxLevels[c][k]){
                                weights[k] += space.WeightScalars[c][k];
                            }
                        }
                    }
                    // Zeroing the weight of a fragment that has reached its cap keeps it from
                    // being picked again in later rolls.
                    if(frags[j] == space.MaxLevels[c][j]){
                        weights[j] = 0;
                    }
                }
                skillFrags[c] = frags;
            }
            return new SkillBasis(){
                Basis = space,
                Levels = skillFrags
            };
        }

        public static string GenerateName(SkillBasis basis, SkillSpace space, int seed){
            Random rand = new Random(seed);
            SkillSpace.SkillNameSpace nameSpace;
            if(space.SkillNameSpaces.Length == 1){
                nameSpace = space.SkillNameSpaces[0];
            }else{
                // A single name space is used directly, with no weighted draw.
                nameSpace = space.SkillNameSpaces[GeneratorHelper.WeightedPick(space.SkillNameWeights.ToList(), rand)];
            }
            string[] nameString = new string[nameSpace.PossibleStrings.Length];
            for(int i = 0; i < nameString.Length; i++){
                List<int> weights = new List<int>();
                for(int j = 0; j < nameSpace.StringWeights[i].Length; j++){
                    // An entry with an empty condition is always eligible. Otherwise its
                    // condition, once the fragment levels are substituted in, must evaluate to
                    // exactly 1, or the entry's weight is set to 0.
                    if(string.IsNullOrEmpty(nameSpace.Conditions[i][j]) || Calculator.EvaluateExpression(ReplaceFrags(basis, nameSpace.Conditions[i][j])) == 1){
                        weights.Add(nameSpace.StringWeights[i][j]);
                    }else{
                        weights.Add(0);
                    }
                }
                nameString[i] = nameSpace.PossibleStrings[i][GeneratorHelper.WeightedPick(weights, rand)];
            }
            // The chosen parts fill the {0}, {1}, … slots of the name space's Format in slot
            // order.
            return string.Format(nameSpace.Format, nameString);
        }

        private static string ReplaceFrags(SkillBasis basis, string expression){
            string expr = expression;
            // With one category, placeholders are written $frag[j]. With several, they are written
            // $frag[i][j].
            if(basis.Levels.Length == 1){
                for(int j = 0; j < basis.Levels[0].Count; j++){
                    expr = expr.Replace("$frag[" + j.ToString() + "]", basis.Levels[0][j].ToString());
                }
            }else{
                for(int i = 0; i < basis.Levels.Length; i++){
                    for(int j = 0; j < basis.Levels[i].Count; j++){
                        expr = expr.Replace("$frag[" + i.ToString() + "][" + j.ToString() + "]", basis.Levels[i][j].ToString());
                    }
                }
            }
            return expr;
        }

        public static Skill IncrementLevel(Skill s){
            // Rebuilds the skill from scratch with the same basis, space and name, so every
            // $level-dependent value is recomputed for the new level.
            return GenerateSkill(s.Basis, s.SkillSpace, s.Name, s.Level + 1);
        }

        public static Skill GenerateSkill(SkillBasis basis, SkillSpace space, string name, int skillLevel){
            // Only fragments whose Priority is strictly greater than this value can run, so each
            // pass moves to the next higher priority.
            int nextPriority = Int32.MinValue;
            bool anotherPass = true;
            Skill res = new Skill(){
                Name = name,
                MainActive = space.HasActive ? 0 : -1,
                MainPassive = space.HasPassive ? 0 : -1,
                Basis = basis,
                Level = skillLevel,
                SkillSpace = space
            };
            string trimmedName = name.Replace(" ", "");
            List<ObjectHandler> handlers = new List<ObjectHandler>();
            handlers.Add(ObjectInfo.GetObjectInfo(res.GetType()).generate(res, null));
            int frag = -1;
            Dictionary<string, string> variables = new Dictionary<string, string>();
            while(anotherPass){
                anotherPass = false;
                int priority = Int32.MaxValue;
                SkillSpace.SkillFragment nextFrag = null;
                // The strict comparisons pick the lowest priority above nextPriority. Among equal
                // priorities the first one found wins, and the others are then passed over,
                // because nextPriority becomes that value.
                for(int i = 0; i < space.Constants.Count; i++){
                    if(space.Constants[i].Priority < priority && nextPriority < space.Constants[i].Priority){
                        frag = 0;
                        nextFrag = space.Constants[i];
                        priority = space.Constants[i].Priority;
                    }
                }
                if(basis != null){
                    for(int i = 0; i < space.Variable.Length; i++){
                        for(int j = 0; j < space.Variable[i].Length; j++){
                            // A variable fragment takes part only if the basis gave it at least
                            // one piece, and its $frag placeholder then stands for that piece
                            // count.
                            if(basis.Levels[i][j] != 0){
                                for(int k = 0; k < space.Variable[i][j].Length; k++){
                                    if(space.Variable[i][j][k].Priority < priority && nextPriority < space.Variable[i][j][k].Priority){
                                        frag = basis.Levels[i][j];
                                        nextFrag = space.Variable[i][j][k];
                                        priority = space.Variable[i][j][k].Priority;
                                    }
                                }
                            }
                        }
                    }
                }
                if(nextFrag != null){
                    foreach(string scriptLine in nextFrag.SkillCreationScript){
                        string[] tokens = scriptLine.Split(' ');
                        // A line starting with $ defines a variable instead of setting an
                        // attribute. Later lines can read it as $var[name], and a repeated
                        // definition overwrites the earlier value.
                        if(tokens[0].StartsWith("$")){
                            // For example, "$var[dmg]" gives the name "dmg".
                            string variableName = tokens[0].Substring(5, tokens[0].Length - 6); //$var[X] so remove $var[ and ]
                            string value = tokenStringize(tokens, 1, name, trimmedName, skillLevel, frag, basis, variables);
                            if(variables.ContainsKey(variableName)){
                                variables[variableName] = value;
                            }else{
                                variables.Add(variableName, value);
                            }
                            continue;
                        }
                        // Handlers are popped until the top one's wrapped type has the attribute
                        // named by the first token. A nested handler stays current only while
                        // lines keep addressing its attributes.
                        while(!ObjectInfo.GetObjectInfo(handlers[handlers.Count - 1].wrappedObject.GetType()).attributes.Contains(tokens[0])){
                            handlers.RemoveAt(handlers.Count - 1);
                        }
                        ObjectHandler handle = handlers[handlers.Count - 1].Apply(tokens[0], tokens[1], tokenStringize(tokens, 2, name, trimmedName, skillLevel, frag, basis, variables));
                        // A non-null handler returned from Apply is pushed on the stack, so the
                        // following lines can set attributes on that object.
                        if(handle != null){
                            handlers.Add(handle);
                        }
                    }
                    nextPriority = priority;
                    anotherPass = true;
                }
            }
            // The root handler wraps res itself, and it is compiled only after every fragment has
            // been applied.
            handlers[0].Compile();
            return res;
        }

        /// <summary>
        /// The tokens from start onward are rewritten in place and then joined with single spaces.
        /// </summary>
        private static string tokenStringize(string[] tokens, int start, string name, string trimmedName, int level, int frag, SkillBasis basis, Dictionary<string, string> variables){
            for(int i = start; i < tokens.Length; i++){
                if(tokens[i].Contains("$")){
                    tokens[i] = tokens[i].Replace("$name", name);
                    tokens[i] = tokens[i].Replace("$trimmedName", trimmedName);
                    tokens[i] = tokens[i].Replace("$level", level.ToString());
                    if(basis != null && basis.Levels != null){
                        if(basis.Levels.Length == 1){
                            for(int j = 0; j < basis.Levels[0].Count; j++){
                                // Indexed $frag forms are replaced before the bare $frag, so the
                                // shorter placeholder never breaks up an indexed one.
                                tokens[i] = tokens[i].Replace("$frag[" + j.ToString() + "]", basis.Levels[0][j].ToString());
                            }
                        }else{
                            for(int j = 0; j < basis.Levels.Length; j++){
                                for(int k = 0; k < basis.Levels[j].Count; k++){
                                    tokens[i] = tokens[i].Replace("$frag[" + j.ToString() + "][" + k.ToString() + "]", basis.Levels[j][k].ToString());
                                }
                            }
                        }
                    }
                    tokens[i] = tokens[i].Replace("$frag", frag.ToString());
                    foreach(string var in variables.Keys){
                        tokens[i] = tokens[i].Replace("$var[" + var + "]", variables[var]);
                    }
              }
            }
            StringBuilder skillStr = new StringBuilder();
            for(int i = start; i < tokens.Length; i++){
                if(i != start)
                    skillStr.Append(" ");
                // The text before $calculate is kept, and the tokens up to the one containing $end
                // form the expression. For example, "x$calculate", "2", "*", "3", "$end%" become
                // "x6%". The result is formatted with the invariant culture so decimals always use
                // a period.
                if(tokens[i].Contains("$calculate")){
                    string calc = tokens[i].Replace("$calculate", "");
                    StringBuilder eval = new StringBuilder();
                    // The token right after $calculate is always taken into the expression, even
                    // if it contains $end.
                    ++i;
                    eval.Append(tokens[i]);
                    ++i;
                    while(!tokens[i].Contains("$end")){
                        eval.Append(" ");
                        eval.Append(tokens[i]);
                        ++i;
                    }
                    skillStr.Append(calc + Calculator.EvaluateExpression(eval.ToString()).ToString(CultureInfo.InvariantCulture) + tokens[i].Replace("$end", ""));
                    continue;
                }
                skillStr.Append(tokens[i]);
            }
            return skillStr.ToString();
        }
    }
}
