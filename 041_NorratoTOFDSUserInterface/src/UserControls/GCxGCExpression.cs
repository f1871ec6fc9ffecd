/*
 * Caches, per group id, a gradient palette, its flattened int array and a compound group name, all
 * taken from the shared peak expression list. Each lookup checks its cache first. On a miss it
 * searches the expression list, and stores all three values under the id only when the matching
 * entry has a palette and does not use the current palette. The static constructor subscribes to
 * the list's change event, so cached ids are refreshed or dropped when the list changes. A miss
 * that finds nothing caches nothing, so later calls search the list again.
 */
using Norrato.TOFDS.TracerUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public class GCxGCExpression
    {
        /// <summary>
        /// The three dictionaries are filled and emptied together by id; the keys of this one
        /// decide which ids the change handler revisits.
        /// </summary>
        static Dictionary<int, int[]> m_flattenedPalettes = new Dictionary<int, int[]>();
        static Dictionary<int, GradientPalette> m_gradientPalettes=new Dictionary<int, GradientPalette>();
        static Dictionary<int, String> m_expressionNames = new Dictionary<int, string>();

        static GCxGCExpression()
        {
            // Runs once, at type initialization, so the static handler is attached before any
            // lookup result is cached.
            PeakExpressionList.Instance.ExpressionListChanged += new EventHandler(OnExpressionFileChanged);
        }

        public static int[] FindFlattenedPalette(int _id)
        {
            int[] rv = null;
            if (!m_flattenedPalettes.TryGetValue(_id,out rv))
            {
                try
                {
                    // Any exception thrown by the search is swallowed, leaving rv null.
                    rv = FindFlattenedPaletteInExpressionList(_id);
                }
                catch (Exception) { ; }
            }
            return rv;
        }

        public static GradientPalette FindGradientPalette(int _id)
        {
            GradientPalette rv = null;
            if (!m_gradientPalettes.TryGetValue(_id, out rv))
            {
                try
                {
                    rv = FindPaletteInExpressionList(_id);
                }
                catch (Exception) { ; }
            }
            return rv;
        }

        public static string FindName(int _id)
        {
            String rv = String.Empty;
            // On a miss, TryGetValue sets rv to null, so an unknown id returns null rather than
            // the initial value.
            if (!m_expressionNames.TryGetValue(_id, out rv))
            {
                try
                {
                    // Called only for its side effect of filling the caches; the name is then read
                    // from m_expressionNames.
                    FindPaletteInExpressionList(_id);
                    m_expressionNames.TryGetValue(_id, out rv);
                }
                catch (Exception) { ; }
            }
            return rv;
        }

        /// <summary>
        /// called when expression list is changed.
        /// only updates the ones that have changed, 
        /// if any of the predefined expressions have changed, then they will be updated next time they are requested.
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_eventArgs"></param>
        private static void OnExpressionFileChanged(object _sender, EventArgs _eventArgs)
        {
            try
            {
                //ids currently cached
                List<int> defExpressions = new List<int>( m_flattenedPalettes.Keys);
               
                // Every listed id is removed from the snapshot of cached ids, so the ids left
                // after this loop are cached ids no longer in the list.
                foreach (PeakExpression pe in PeakExpressionList.Instance.ExpressionList)
                {
                    if (defExpressions.Contains(pe.GroupId))
                    {
                        defExpressions.Remove(pe.GroupId);
                        // Ids that were never cached are skipped here and load lazily on their
                        // next lookup.
                        if (m_flattenedPalettes.ContainsKey(pe.GroupId))
                        {
                            if (pe.Palette != null)
                            {
                                if (!pe.UseCurrentPalette)
                                {
                                    // The indexer overwrites the existing entries; Add would throw
                                    // because the id is already present.
                                    m_gradientPalettes[pe.GroupId] = pe.Palette;
                                    m_flattenedPalettes[pe.GroupId] = pe.Palette.Flattened;
                                    m_expressionNames[pe.GroupId] = pe.CompoundGroupName;
                                }
                                else //uses the current palette
                                {
                                    // A group that now follows the current palette is dropped, so
                                    // lookups for it return null.
                                    m_gradientPalettes.Remove(pe.GroupId);
                                    m_flattenedPalettes.Remove(pe.GroupId);
                                    m_expressionNames.Remove(pe.GroupId);
                                }
                            }
                            else //remove if it existed before
                            {
                                m_gradientPalettes.Remove(pe.GroupId);
                                m_flattenedPalettes.Remove(pe.GroupId);
                                m_expressionNames.Remove(pe.GroupId);
                            }
                        }
                    }
                }
                //remove the ones that are not in the list anymore
                foreach (int id in defExpressions)
                {
                    if (m_flattenedPalettes.ContainsKey(id))
                    {
                        m_gradientPalettes.Remove(id);
                        m_flattenedPalettes.Remove(id);
                        m_expressionNames.Remove(id);
                    }
                }
            }
            catch (Exception _ex)
            {
                // The exception is logged and swallowed, so a failure partway leaves whatever
                // updates were already made.
                Tracer.Exception(_ex);
            }
        }

        private static int[] FindFlattenedPaletteInExpressionList(int _id)
        {
            GradientPalette gp = FindPaletteInExpressionList(_id);
            if (gp == null) return null;

            return gp.Flattened;
        }

        private static GradientPalette FindPaletteInExpressionList(int _id)
        {
            GradientPalette rv = null;
            // Takes the first entry whose GroupId matches, or null if none does.
            PeakExpression pe = PeakExpressionList.Instance.ExpressionList.Find(delegate(PeakExpression _pe) { return _pe.GroupId == _id; });
            if (pe != null && pe.Palette != null && !pe.UseCurrentPalette)
            {
                // rv is assigned only inside this branch, so an entry without an individual
                // palette yields null and adds nothing to the caches.
                m_gradientPalettes.Add(_id, rv = pe.Palette);
                m_flattenedPalettes.Add(_id, pe.Palette.Flattened);
                m_expressionNames.Add(_id, pe.CompoundGroupName);
            }
            return rv;
        }
    }
}
