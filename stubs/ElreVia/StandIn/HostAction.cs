// Stand-in for the host: one thing the host's user does, as the start runs it (a name and its arguments).
using System;
using System.Collections.Generic;
using System.Linq;

namespace _3S.ElreVia.StandIn
{
    public class HostAction
    {
        // Arguments the action takes: a number, or -1 for the words up to the next action name.
        public HostAction(string stUsage, int nArgumentCount, Action<Host, string[]> run)
        {
            Usage = stUsage;
            ArgumentCount = nArgumentCount;
            Run = run;
        }

        public string Usage { get; }

        public int ArgumentCount { get; }

        public Action<Host, string[]> Run { get; }
    }

    public partial class Host
    {
        // The actions of the start, by name; each area of the stand-in adds its own.
        public static IReadOnlyDictionary<string, HostAction> Actions { get; } = CreateActions();

        private static Dictionary<string, HostAction> CreateActions()
        {
            var actions = new Dictionary<string, HostAction>();
            AddObjectActions(actions);
            AddEditorActions(actions);
            AddBuildActions(actions);
            AddCommandActions(actions);
            AddRefactoringActions(actions);
            return actions;
        }

        static partial void AddObjectActions(Dictionary<string, HostAction> actions);

        static partial void AddEditorActions(Dictionary<string, HostAction> actions);

        static partial void AddBuildActions(Dictionary<string, HostAction> actions);

        static partial void AddCommandActions(Dictionary<string, HostAction> actions);

        static partial void AddRefactoringActions(Dictionary<string, HostAction> actions);

        // Reads the actions given as words (name, then its arguments) in order; false when one is unknown or lacks
        // arguments.
        public static bool TryParseActions(IList<string> words, out List<KeyValuePair<HostAction, string[]>> parsed)
        {
            parsed = new List<KeyValuePair<HostAction, string[]>>();
            for (int i = 0; i < words.Count; i++)
            {
                if (!Actions.TryGetValue(words[i], out HostAction action))
                {
                    return false;
                }
                int nCount = action.ArgumentCount < 0 ? words.Skip(i + 1).TakeWhile(word => !Actions.ContainsKey(word)).Count() : action.ArgumentCount;
                if (nCount > words.Count - i - 1)
                {
                    return false;
                }
                string[] arguments = words.Skip(i + 1).Take(nCount).ToArray();
                parsed.Add(new KeyValuePair<HostAction, string[]>(action, arguments));
                i += nCount;
            }
            return true;
        }
    }
}
