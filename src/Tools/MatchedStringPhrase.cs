/*
 * Merges word sequences into one pattern that records where they agree and where they differ,
 * using a longest-common-subsequence table. An optional part is a two-alternative group whose
 * second alternative is empty. AddMatchableString asks MatchString for the table comparing the
 * first alternative with the new sentence. It then walks from match to match, keeps the shared
 * phrases, and turns each stretch between matches into an optional part or a group of
 * alternatives. Where an existing group already covers a stretch, the new words are merged into
 * its best-matching alternative instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace InfiniteCave.Tools
{
    /// <summary>
    /// One cell of the table built by MatchString, describing the suffixes that start at row i and
    /// column j.
    /// </summary>
    struct Match
    {
        /// <summary>
        /// Number of words matched in order from this cell to the end, that is, the LCS length of
        /// the two suffixes.
        /// </summary>
        public int value;
        /// <summary>
        /// Row and column of the next matched cell along the chosen path. (0,0) means none, because
        /// no cell ever points back to (0,0).
        /// </summary>
        public int lastMatchX;
        public int lastMatchY;
        /// <summary>
        /// True when this cell's row word equals its column word and the diagonal step was taken.
        /// </summary>
        public bool isMatch;
    }

    /// <summary>
    /// A phrase is either a single word (isWord, word) or a list of alternatives. Each alternative is
    /// a word sequence, and ToString joins alternatives with "|" inside braces.
    /// </summary>
    class MatchedStringPhrase
    {
        /// <summary>
        /// Meaningful only when isWord is true.
        /// </summary>
        public string word;
        public bool isWord;
        /// <summary>
        /// Alternatives, each a list of phrases read in order. Matching and merging use only
        /// alternative 0 of the phrase being extended.
        /// </summary>
        public List<List<MatchedStringPhrase>> internalStrings;

        /// <summary>
        /// Used for groups whose alternatives are filled in afterward.
        /// </summary>
        public MatchedStringPhrase()
        {
        }

        /// <summary>
        /// ("red", true) prints "{red|}". ("the red", false) is one alternative of two words and
        /// prints "the red" without braces.
        /// </summary>
        public MatchedStringPhrase(string s, bool isOptional)
        {
            if (isOptional)
            {
                this.internalStrings = new List<List<MatchedStringPhrase>>();
                //the internal strings will either just be one internal
                //string, OR if the string is assumed to be optional it will have
                //two internal strings, the first is the true string and the second is a blank string
                this.internalStrings.Add(new List<MatchedStringPhrase>());
                // Split on single spaces, so two spaces in a row produce an empty-string word.
                string[] words = s.Split(' ');
                foreach (string newWord in words)
                    this.internalStrings[0].Add(new MatchedStringPhrase(newWord, false));
                this.internalStrings.Add(new List<MatchedStringPhrase>());

            }
            else
            {
                // Text with no space becomes a plain word rather than a one-word list.
                if (!s.Contains(" "))
                {
                    this.isWord = true;
                    this.word = s;
                }
                else
                {
                    this.isWord = false;
                    this.internalStrings = new List<List<MatchedStringPhrase>>();
                    //if it isn't a word it IS a list of words
                    this.internalStrings.Add(new List<MatchedStringPhrase>());
                    string[] words = s.Split(' ');
                    foreach (string newWord in words)
                        this.internalStrings[0].Add(new MatchedStringPhrase(newWord, false));
                }
            }
        }

        public string EachInternalString()
        {
            // Braces are omitted only for exactly one alternative, so a plain sequence prints
            // bare. Each item prints through its own ToString, so nested groups print recursively.
            string s = internalStrings.Count == 1 ? "" : "{";
            
            for (int i = 0;i<internalStrings.Count;i++)
            {
                for (int j = 0; j < internalStrings[i].Count; j++)
                {
                    s += internalStrings[i][j];
                    if (j != internalStrings[i].Count - 1)
                        s += " ";
                }
                if (i != internalStrings.Count - 1)
                    s += "|";
            }
            return s + (internalStrings.Count == 1 ? "" : "}");
        }

        public void AddMatchableString(string s)
        {
            // A plain word is first given a one-alternative list holding a copy of itself, because
            // the table needs one row per phrase. isWord stays true.
            if (isWord && internalStrings == null)
            {
                this.internalStrings = new List<List<MatchedStringPhrase>>();
                this.internalStrings.Add(new List<MatchedStringPhrase>());
                this.internalStrings[0].Add(new MatchedStringPhrase(this.word, false));
            }
            // Only alternative 0 is replaced. Merging "the cat" into "the red cat" gives "the
            // {red|} cat": "the" and "cat" match, and "red" becomes optional.
            this.internalStrings[0] = this.AddMatchableString(s, 0);
        }

        private List<MatchedStringPhrase> AddMatchableString(string s, int internalStringNum)
        {

            string[] newWords = s.Split(' ');
            /**
             * we utilize the memorized matrix trick to create our layed out locations
             * that are then filled in from back to front (to account for the count in
             * the upper left corner)
             * 
             */
            Match[][] matchedString = MatchString(newWords, internalStringNum);

            //now with the computed matchedStr, let's go through the matrix
            //this will form a new list of internal strings
            List<MatchedStringPhrase> retVal = new List<MatchedStringPhrase>();

            // The walk starts at (0,0) and then jumps along lastMatch pointers, which lead only to
            // matched cells or to the end.
            int currentI = 0, currentJ = 0;
            do
            {
                int iEnd = 0, jEnd = 0, lastI = 0, lastJ = 0;
                //first we will find the common bit
                if (matchedString[currentI][currentJ].isMatch)
                {
                    iEnd = currentI + 1;
                    jEnd = currentJ + 1;
                    retVal.Add(this.internalStrings[internalStringNum][currentI]);
                }

                //next we add the tricky bits
                if (matchedString[currentI][currentJ].lastMatchX == 0 &&
                    matchedString[currentI][currentJ].lastMatchY == 0)
                {
                    lastI = matchedString.Length - 1;
                    lastJ = matchedString[0].Length - 1;
                }
                else
                {
                    lastI = matchedString[currentI][currentJ].lastMatchX;
                    lastJ = matchedString[currentI][currentJ].lastMatchY;
                }

                //if we haven't gotten through these yet
                if (jEnd != lastJ && iEnd != lastI)
                {//if
                    MatchedStringPhrase msp = new MatchedStringPhrase();
                    msp.internalStrings = new List<List<MatchedStringPhrase>>();
                    string buildString = "";
                    List<MatchedStringPhrase> thisInternal = new List<MatchedStringPhrase>();
                    // Consecutive plain words in the old gap are joined into one sequence phrase;
                    // a group phrase is kept as is and ends the run.
                    for (int i = iEnd; i < lastI; i++)
                    {
                        if (!this.internalStrings[internalStringNum][i].isWord)
                        {
                            if (buildString != "")
                                thisInternal.Add(new MatchedStringPhrase(buildString, false));
                            thisInternal.Add(this.internalStrings[internalStringNum][i]);
                            buildString = "";
                        }
                        else if (i == iEnd)
                            buildString += this.internalStrings[internalStringNum][i].word;
                        else
                            buildString += " " + this.internalStrings[internalStringNum][i].word;
                    }
                    if (buildString != "")
                        thisInternal.Add(new MatchedStringPhrase(buildString, false));


                    /** Second problem here:
                     * 
                     * if the thisInternal variable already has more than one internal
                     * string (meaning it happened in the last one that there wasn't a
                     * match on both ends), we want to combine
                     * those options with the current new List.
                     * 
                     * for example if we have {a b|a d} you wouldn't do {a (b|d)|a (b|d)},
                     * you should do {a b|a d}
                     */
                    if (thisInternal.Count == 1 && thisInternal[0].internalStrings != null && thisInternal[0].internalStrings.Count > 1)
                    {

                        // These are the same list objects, so a merge into thisInternal[0] below
                        // also appears in msp.
                        foreach (List<MatchedStringPhrase> newInternalStr in thisInternal[0].internalStrings)
                        {
                            msp.internalStrings.Add(newInternalStr);
                        }
                    }
                    else {
                        msp.internalStrings.Add(thisInternal);
                    }

                    buildString = "";
                    // The new gap's words, joined with spaces.
                    for (int i = jEnd; i < lastJ; i++)
                    {
                        if (i == jEnd)
                            buildString += newWords[i];
                        else
                            buildString += " " + newWords[i];
                    }

                    // When the old gap begins with a group of alternatives, the new words are
                    // folded into the closest alternative rather than added as yet another one.
                    if(thisInternal.Count > 0 && thisInternal[0].internalStrings != null && thisInternal[0].internalStrings.Count > 1)
                    {
                        //we go back and investigate if there is a longer match already existing
                        bool hasPerfectMatch = false;
                        int highestMatchVal = 0;
                        int highestMatchIndex = - 1;

                        for(int i = 0; i < thisInternal[0].internalStrings.Count; i++)
                        {
                            if(thisInternal[0].internalStrings[i].Count > 0)
                            {
                                string[] gapWords = buildString.Split(' ');
                                // Cell [0][0].value is the length of the longest common word run.
                                // It equals gapWords.Length only when every new word is matched.
                                int newMatchVal = thisInternal[0].internalStrings[i][0].MatchString(gapWords, 0)[0][0].value;
                                if (newMatchVal == gapWords.Length)
                                {
                                    hasPerfectMatch = true;
                                    break;
                                }
                                else if(highestMatchVal < newMatchVal)
                                {
                                    highestMatchVal = newMatchVal;
                                    highestMatchIndex = i;
                                }
                            }
                        }

                        if (highestMatchVal != 0 && !hasPerfectMatch)
                        {
                            // A partial match is merged recursively into that alternative's first
                            // phrase.
                            thisInternal[0].internalStrings[highestMatchIndex][0].AddMatchableString(buildString);
                        }
                        else if(!hasPerfectMatch)
                        {
                            // No alternative shares a word, so the gap is added as a new
                            // alternative. On a perfect match nothing is added.
                            msp.internalStrings.Add(new List<MatchedStringPhrase>() { new MatchedStringPhrase(buildString, false) });
                        }
                    }else
                    {
                        // Merging "the blue cat" into "the red cat" reaches here and produces "the
                        // {red|blue} cat".
                        msp.internalStrings.Add(new List<MatchedStringPhrase>() { new MatchedStringPhrase(buildString, false) });
                    }

                    
                    retVal.Add(msp);

                }else if(jEnd != lastJ)
                {//else if
                    string buildString = "";
                    for (int i = jEnd; i < lastJ; i++)
                    {
                        if (i == jEnd)
                            buildString += newWords[i];
                        else 
                            buildString += " " + newWords[i];
                    }
                    // Only new words are unmatched, so they become optional: merging "the big cat"
                    // into "the cat" gives "the {big|} cat".
                    retVal.Add(new MatchedStringPhrase(buildString, true));

                }else if(iEnd != lastI)
                {//else if
                    string buildString = "";


                    // Only old phrases are unmatched. Runs of plain words become optional, and
                    // group phrases are appended unchanged.
                    for (int i = iEnd; i < lastI; i++)
                    {
                        if (!this.internalStrings[internalStringNum][i].isWord)
                        {
                            if (buildString != "")
                                retVal.Add(new MatchedStringPhrase(buildString, true));
                            retVal.Add(this.internalStrings[internalStringNum][i]);
                            buildString = "";
                        }
                        else if (i == iEnd)
                            buildString += this.internalStrings[internalStringNum][i].word;
                        else
                            buildString += " " + this.internalStrings[internalStringNum][i].word;
                    }
                    if (buildString != "")
                        retVal.Add(new MatchedStringPhrase(buildString, true));
                }
                //else both are equal and we have finished with this bit

                currentI = lastI;
                currentJ = lastJ;
            } while(!(currentI == (this.internalStrings[internalStringNum].Count) && currentJ == (newWords.Length)));

            return retVal;
        }

        private Match[][] MatchString(string[] newWords, int internalStringNum)
        {
            if (isWord && internalStrings == null)
            {
                this.internalStrings = new List<List<MatchedStringPhrase>>();
                this.internalStrings.Add(new List<MatchedStringPhrase>());
                this.internalStrings[0].Add(new MatchedStringPhrase(this.word, false));
            }
            // One extra row and one extra column stay all zero as the empty-suffix base case. The
            // table is filled from the bottom-right corner back to (0,0), so each cell reads only
            // cells already computed.
            Match[][] matchedStr = new Match[this.internalStrings[internalStringNum].Count + 1][];
            for (int i = 0; i < matchedStr.Length; i++)
                matchedStr[i] = new Match[newWords.Length + 1];

            for (int i = matchedStr.Length - 2; i >= 0; i--)
            {
                for (int j = matchedStr[i].Length - 2; j >= 0; j--)
                {
                    // Start with the option of skipping this row's existing phrase.
                    matchedStr[i][j].value = matchedStr[i + 1][j].value;
                    if (matchedStr[i + 1][j].isMatch)
                    {
                        matchedStr[i][j].lastMatchX = i + 1;
                        matchedStr[i][j].lastMatchY = j;
                    }
                    else
                    {
                        matchedStr[i][j].lastMatchX = matchedStr[i + 1][j].lastMatchX;
                        matchedStr[i][j].lastMatchY = matchedStr[i + 1][j].lastMatchY;
                    }

                    // Skipping a new word wins when it is at least as good, so ties prefer moving
                    // right.
                    if (matchedStr[i][j].value <= matchedStr[i][j + 1].value)
                    {
                        matchedStr[i][j].value = matchedStr[i][j + 1].value;
                        if (matchedStr[i][j + 1].isMatch)
                        {
                            matchedStr[i][j].lastMatchX = i;
                            matchedStr[i][j].lastMatchY = j + 1;
                        }
                        else
                        {
                            matchedStr[i][j].lastMatchX = matchedStr[i][j+1].lastMatchX;
                            matchedStr[i][j].lastMatchY = matchedStr[i][j+1].lastMatchY;
                        }                        
                    }

                    // Only plain-word rows can match, so group phrases are always skipped around.
                    // The diagonal wins ties.
                    if (this.internalStrings[internalStringNum][i].isWord &&
                        newWords[j] == this.internalStrings[internalStringNum][i].word &&
                        matchedStr[i][j].value <= matchedStr[i + 1][j + 1].value + 1)
                    {
                        matchedStr[i][j].value = matchedStr[i + 1][j + 1].value + 1;
                        if (matchedStr[i+1][j+1].isMatch)
                        {
                            matchedStr[i][j].lastMatchX = i+1;
                            matchedStr[i][j].lastMatchY = j+1;
                        }
                        else
                        {
                            matchedStr[i][j].lastMatchX = matchedStr[i + 1][j + 1].lastMatchX;
                            matchedStr[i][j].lastMatchY = matchedStr[i + 1][j + 1].lastMatchY;
                        }
                        matchedStr[i][j].isMatch = true;
                    }
                }
            }
            return matchedStr;
        }

        public override string ToString()
        {
            // isWord is checked first, so a phrase that still has isWord set prints only its word.
            if (!isWord)
                return EachInternalString();
            return word;
        }
    }
}
