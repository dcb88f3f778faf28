/*
 * Turns a selection string into the folders and data items it points at. The string is parsed into
 * locator tokens, and each growing prefix of those tokens is resolved against a
 * BackboneConnection, collecting one object per step.
 */
using System.Collections;
using System.Collections.Generic;
using Daltemex.Data;

namespace Daltemex.Controls
{
    public static class DataPathHelper
    {
        public static IList FindPathItems(BackboneConnection connection, string selectionString)
        {
            var tokens = FindPath(selectionString);
            return FindPathItems(connection, tokens);
        }

        public static LocatorTokenCollection FindPath(string selectionString)
        {
            return LocatorTokenizer.Parse(selectionString);
        }

        public static IList FindPathItems(BackboneConnection connection, LocatorTokenCollection tokens)
        {
            var dataObjects = new List<object>(tokens.Count);

            // Index runs from 1 to Count, so each pass resolves the first index tokens; a path of
            // three tokens yields up to three objects, outermost first.
            for (var index = 1; index <= tokens.Count; index++)
            {
                var pointer = connection.ResolveTokens(tokens, index);

                if (pointer == null)
                {
                    // Resolution stops at the first prefix that fails, so later tokens are ignored
                    // and the list keeps only what was found so far.
                    break;
                }

                if (pointer.Type == PointerType.Folder)
                {
                    // Add Folder
                    var folder = connection.GetFolder(pointer);
                    
                    // NOTE:  eliminate duplicates
                    if (!dataObjects.Contains(folder)) dataObjects.Add(folder);
                }
                else if (pointer.Type == PointerType.Media || pointer.Type == PointerType.TemplateLayout || pointer.Type == PointerType.Playlist || pointer.Type == PointerType.Schedule)
                {
                    // Add Data Item (Either Playlist/Schedule/Layout or Media)
                    var data = connection[pointer];

                    // NOTE:  eliminate duplicates
                    if (!dataObjects.Contains(data)) dataObjects.Add(data);
                }
            }

            // An empty token collection, or a first token that fails to resolve, gives an empty
            // list; pointers of other types add nothing.
            return dataObjects;
        }
    }
}
