/*
 * Extension methods keep dictionaries that map keys to item collections, creating a key's
 * collection on its first add and removing an item across all of them.
 */
using System.Collections.Generic;

namespace DraveVo.Utils
{
  public static class DictionaryExtensions
  {
    public static void AddItem<TKey, TItem>(
      this Dictionary<TKey, List<TItem>> dictionary,
      TKey key,
      TItem item)
    {
      // A missing key gets a new empty collection, assigned inline so that the Add below reaches
      // it.
      if (!dictionary.TryGetValue(key, out List<TItem> items))
        dictionary.Add(key, items = new List<TItem>());

      items.Add(item);
    }

    public static void AddItem<TKey, TItem>(
      this Dictionary<TKey, HashSet<TItem>> dictionary,
      TKey key,
      TItem item)
    {
      if (!dictionary.TryGetValue(key, out HashSet<TItem> items))
        dictionary.Add(key, items = new HashSet<TItem>());

      items.Add(item);
    }

    public static void RemoveItem<TKey, TItem>(
      this Dictionary<TKey, List<TItem>> dictionary,
      TItem item)
    {
      // Each group loses at most one occurrence of the item, and groups left empty stay in the
      // dictionary.
      foreach (List<TItem> itemGroup in dictionary.Values)
        itemGroup.Remove(item);
    }

    public static void RemoveItem<TKey, TItem>(
      this Dictionary<TKey, HashSet<TItem>> dictionary,
      TItem item)
    {
      foreach (HashSet<TItem> itemGroup in dictionary.Values)
        itemGroup.Remove(item);
    }
  }
}
