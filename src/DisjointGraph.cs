/*
 * Partitions inventory entries into groups whose DeckBits conflict, directly or through a chain of
 * conflicts, using union-find with union by rank and path compression. The static factory builds
 * one Node per inventory position; SplitDisjoint tests every pair with Connected, merges
 * conflicting ones, then buckets the nodes by their root. Returned lists hold inventory values,
 * which are indexes into groups, not inventory positions.
 */
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Simple disjoined-graph partition algorithm with path compression heuristic lifted from: 
/// http://en.wikipedia.org/wiki/Disjoint-set_data_structure 
/// </summary>
public class DisjointGraph
{
   /// <summary>
   /// id is the inventory position and union-find key, while index is the inventory value used to
   /// look up groups.
   /// </summary>
   private class Node : IEquatable <Node>
   {
      public Int32 id;      // For merging and identification
      public Int32 parent;  // For heaping
      public Int32 index;   // For access
      public Int32 rank;    // For heaping
      
      public Node (Int32 id, Int32 index)
      {
          this.id = id;
          this.parent = id;
          this.index = index;
          this.rank = 0;
      }
      
      public bool Equals(Node y)
      {
         return id == y.id;
      }

      public override int GetHashCode()
      {
          return id;
      }
      
      public override string ToString()
      {
         return String.Format ("{0}(p={2},r={3}):{1}", id, groups[index].ToStringCardsJokerless(), parent, rank);
      }
   }
   
   /// <summary>
   /// Static and overwritten by each constructor, so Connected and Node.ToString read the list of
   /// the most recently built graph.
   /// </summary>
   private static List <DeckBits> groups;
   //the following can be implemented as a single (static?) shared array
   private List <Node> nodes;
   
   private DisjointGraph (List <DeckBits> groups, List <Int32> inventory)
   {
      DisjointGraph.groups = groups;
      var n = inventory.Count;
      nodes = new List <Node> (n);
      
      for (int i = 0; i < n; ++i)
      {
         nodes.Add (new Node (i, inventory[i]));
      }
   }
   
   private bool Connected (Node x, Node y)
   {
      return groups[x.index].ConflictingJokerless (groups[y.index]);
   }
   
   private Node Root (Node x)
   {
      return nodes[RootId(x)];
   }
   
   /// <summary>
   /// Path compression: every node on the way up is repointed straight at the root before the root
   /// id is returned.
   /// </summary>
   private Int32 RootId (Node x)
   {
      if (x.parent != x.id)
         x.parent = RootId (nodes[x.parent]);
      return x.parent;
   }
   
   /// <summary>
   /// Union by rank: the lower-ranked root is hung under the other; on equal ranks x's root goes
   /// under y's and y's rank grows by one.
   /// </summary>
   private void Merge (Node x, Node y)
   {
      var xRoot = Root (x);
      var yRoot = Root (y);
      if (xRoot.rank <= yRoot.rank)
      {
         xRoot.parent = yRoot.id;
         if (xRoot.rank == yRoot.rank)
            ++yRoot.rank;
      }
      else
         yRoot.parent = xRoot.id;
   }
   
   private List <List <Int32>> SplitDisjoint()
   {
      var n = nodes.Count;
      // Every pair is tested, n*(n-1)/2 Connected calls for n entries.
      for (int i = n - 2; i >= 0; --i)
      {
         Node x = nodes[i];
         for (int j = i + 1; j < n; ++j)
         {
            Node y = nodes[j];
            if (Connected (x, y))
               Merge (x, y);
         }
      }
      
      // Keyed by root Node; Node equality and hashing use id only, so each root gets exactly one
      // bucket.
      var groups = new Dictionary <Node, List <Int32>>(n);
      foreach (var node in nodes)
      {
         var parent = Root (node);
         List <Int32> group;
         if (!groups.TryGetValue (parent, out group))
            groups [parent] = group = new List <Int32> (n);
         group.Add (node.index);
      }
      var result = new List <List <Int32>> (groups.Count);
      foreach (var group in groups.Values)
      {
         result.Add (new List <Int32> (group));
      }
      
      return result;
   }
   
   /* returns the inventory entries split into groups of connected (conflicting) entries */
   public static List <List <Int32>> SplitDisjoint (List <DeckBits> groups, List <Int32> inventory) 
   {
      var graph = new DisjointGraph (groups, inventory);
      return graph.SplitDisjoint();
   }
}
