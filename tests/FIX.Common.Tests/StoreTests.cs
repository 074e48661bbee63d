/*
 * Exercises each store kind that StoreFactory builds, plus SortedItemStore, FixedDictStore and
 * HashContainer, against the behaviour callers rely on. Keyed and list stores run as xUnit
 * theories, so one test body checks every variant the member-data methods yield. The nested Item
 * type stands in for stores that need their items to compare keys or link into a queue.
 */
using System;
using System.Collections.Generic;
using FIX.Common.Store;
using Xunit;

namespace FIX.Common.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// Test item that one class gives to all three store contracts, so the same instance can
        /// sit in an array dict, a fixed dict or a queue.
        /// </summary>
        class Item : IArrayItem, ItemKeyComparer, IStoreQueueItem
        {
            public readonly string Key;
            public Item(string key) { Key = key; }
            /// <summary>
            /// Returns an ordinal compare result rather than a bool, so a match is 0, not true.
            /// </summary>
            public int KeyEquals(object key) { return string.Compare(Key, (string)key, StringComparison.Ordinal); }
            public bool Equals(ItemKeyComparer comparer) { return ((Item)comparer).Key == Key; }
            /// <summary>
            /// Queue links; the queue test checks that dequeuing clears them on the removed item
            /// and on its successor.
            /// </summary>
            public IStoreQueueItem Next { get; set; }
            public IStoreQueueItem Prev { get; set; }
        }

        /// <summary>
        /// Yields eight cases: three factories each in unsynchronized and synchronized form, then
        /// two factories that take no flag.
        /// </summary>
        public static IEnumerable<object[]> KeyedStores()
        {
            foreach (bool sync in new[] { false, true })
            {
                yield return new object[] { StoreFactory.CreateDictStore("d", sync, typeof(string)) };
                yield return new object[] { StoreFactory.CreateHashStore("h", sync, 4, typeof(string)) };
                yield return new object[] { StoreFactory.CreateHybridDictStore("y", sync, 4, typeof(string)) };
            }
            yield return new object[] { StoreFactory.CreateHashLockStore("l", typeof(string)) };
            yield return new object[] { StoreFactory.CreateQuickHashSyncStore("q", typeof(string), 2) };
        }

        [Theory]
        [MemberData(nameof(KeyedStores))]
        public void KeyedStoreAddsFindsAndRemoves(IStoreDict store)
        {
            store.Add(1, "one");
            store[2] = "two";
            // A second indexer set on the same key overwrites, so Count below stays 2.
            store[2] = "deux";
            Assert.Equal("one", store.Get(1));
            Assert.Equal("deux", store.Get(2));
            Assert.Equal("deux", store[2]);
            store[2] = "zwei";
            Assert.Equal("zwei", store.Get(2));
            store[2] = "deux";
            Assert.True(store.Contains(1));
            Assert.Equal(2, store.Count());
            string[] items = (string[])store.GetItemList();
            // Compared through a SortedSet because hashed stores give no fixed item order.
            Assert.Equal(new[] { "deux", "one" }, new SortedSet<string>(items));
            store.Remove(1);
            Assert.False(store.Contains(1));
            Assert.Null(store.Get(1));
            // The test expects Name to read "1 items" here, with one entry left after the removal.
            Assert.Equal("1 items", store.Name);
            store.Clear();
            Assert.Equal(0, store.Count());
            Assert.Null(store.Get(2));
        }

        public static IEnumerable<object[]> ListStores()
        {
            yield return new object[] { StoreFactory.CreateListStore("a", false, typeof(string)) };
            yield return new object[] { StoreFactory.CreateListStore("b", true, typeof(string)) };
            yield return new object[] { StoreFactory.CreateListLockStore("c", 2, typeof(string)) };
        }

        [Theory]
        [MemberData(nameof(ListStores))]
        public void ListStoreKeepsPositions(IStoreList list)
        {
            // Add returns the new item's index, 0 for the first item.
            Assert.Equal(0, list.Add("b"));
            list.Add("d");
            list.Insert(0, "a");
            list.Insert(2, "c");
            // Traced: b; b,d; a,b,d after inserting at 0; a,b,c,d after inserting at 2.
            Assert.Equal(new[] { "a", "b", "c", "d" }, (string[])list.GetItemList());
            // BinarySearch is valid here only because the inserts left the list in order.
            Assert.Equal(2, list.BinarySearch("c"));
            Assert.Equal(3, list.IndexOf("d"));
            Assert.Equal(new[] { "c", "d" }, (string[])list.GetItemList(2));
            Assert.Empty(list.GetItemList(4));
            // A start index equal to Count (4) gives an empty list, while one past it (5) throws.
            Assert.Throws<IndexOutOfRangeException>(() => list.GetItemList(5));
            list.RemoveAt(0);
            list.Remove("c");
            list.TrimToSize();
            // Removing "a" by position and "c" by value leaves b,d, and TrimToSize keeps both.
            Assert.Equal(new[] { "b", "d" }, (string[])list.GetItemList());
            Assert.Equal("d", list.Get(1));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BinarySortedListOrdersOnAdd(bool synchronized)
        {
            ISortedList list = StoreFactory.CreateBinarySortedList("s", synchronized, typeof(string));
            foreach (string s in new[] { "30", "10", "20", "25", "20", "40" })
            {
                list.Add(s);
            }
            // Items are placed in order as they are added, and the duplicate "20" is kept, so "25"
            // lands at index 3.
            Assert.Equal(new[] { "10", "20", "20", "25", "30", "40" }, (string[])list.GetItemList());
            Assert.Equal(3, list.IndexOf("25"));
            list.RemoveAt(0);
            // After the first "10" goes, the first of the two "20" entries moves to index 0.
            Assert.Equal("20", list[0]);
        }

        [Fact]
        public void SortedItemStoreOrdersByKey()
        {
            SortedItemStore store = new SortedItemStore("orders", true, typeof(ItemHolder));
            store.Add("late", DateTime.Today.AddHours(2));
            store.Add("early", DateTime.Today);
            store.Add(new ItemHolder("middle", DateTime.Today.AddHours(1)));
            Assert.Equal(3, store.Count());
            // Entries sort by their DateTime key, not by insertion order, so "early" comes first
            // though it was added second.
            Assert.Equal("early", ((ItemHolder)store[0]).Item);
            Assert.Equal("middle", ((ItemHolder)store[1]).Item);
            Assert.Equal("late", ((ItemHolder)store.GetItemList()[2]).Item);
            // An index past the end returns null rather than throwing.
            Assert.Null(store[3]);
        }

        [Fact]
        public void ArrayDictStoresMatchByKeyEquals()
        {
            foreach (IStoreDict store in new[] { StoreFactory.CreateArrayDictStore("a", false, 2, typeof(Item)), StoreFactory.CreateFixedArrayDictStore("f", false, 2, typeof(Item)) })
            {
                Item first = new Item("A");
                store.Add("A", first);
                store["B"] = new Item("B");
                Item replaced = new Item("A");
                // Adding under an existing key replaces the entry, found through Item.KeyEquals.
                store.Add("A", replaced);
                Assert.Same(replaced, store.Get("A"));
                Assert.True(store.Contains("B"));
                // The store casts values to the item type it was built with, so a plain string
                // fails.
                Assert.Throws<InvalidCastException>(() => store.Add("C", "not an item"));
                store.Remove("A");
                Assert.Null(store["A"]);
                Assert.IsType<Item[]>(store.GetItemList());
            }
            // Without an item type, the synchronized form of either factory is expected to return
            // null.
            Assert.Null(StoreFactory.CreateArrayDictStore("a", true, 2));
            Assert.Null(StoreFactory.CreateFixedArrayDictStore("f", true, 2));
        }

        [Fact]
        public void ValueTypeStoresListTheirItems()
        {
            foreach (IStoreDict store in new[] { StoreFactory.CreateDictStore("d", false, typeof(int)), StoreFactory.CreateHashStore("h", true, typeof(int)), StoreFactory.CreateHybridDictStore("y", true, 4, typeof(int)), StoreFactory.CreateHashLockStore("l", typeof(int)), StoreFactory.CreateQuickHashSyncStore("q", typeof(int), 2) })
            {
                store.Add("a", 5);
                // For value types the list is compared element by element with a boxed 5.
                Assert.Equal(new object[] { 5 }, store.GetItemList());
            }
            foreach (IStoreList list in new[] { StoreFactory.CreateListStore("a", false, typeof(int)), StoreFactory.CreateListStore("b", true, typeof(int)), StoreFactory.CreateListLockStore("c", 2, typeof(int)) })
            {
                list.Add(5);
                Assert.Equal(new object[] { 5 }, list.GetItemList());
            }
            ISortedList sorted = StoreFactory.CreateBinarySortedList("s", true, typeof(int));
            sorted.Add(5);
            Assert.Equal(new object[] { 5 }, sorted.GetItemList());
        }

        [Fact]
        public void FixedArrayDictStoreFullThrows()
        {
            IStoreDict store = StoreFactory.CreateFixedArrayDictStore("f", false, 1);
            store.Add("A", new Item("A"));
            // With capacity 1, the second distinct key has no slot and throws.
            Assert.Throws<IndexOutOfRangeException>(() => store.Add("B", new Item("B")));
        }

        [Fact]
        public void FixedDictStoreAddsUntilFull()
        {
            // Capacity 3; traced: A, B, then A again replaces the first A, and the two C adds
            // share one slot, leaving A, B, C with no room for D.
            FixedDictStore store = new FixedDictStore("fd", typeof(Item), 3);
            store.add(new Item("A"));
            store.add(new Item("B"));
            Item a = new Item("A");
            store.add(a);
            Assert.Same(a, store.Get(new Item("A")));
            store.add(new Item("C"));
            store.add(new Item("C"));
            Assert.Equal("Cannot Add", Assert.Throws<Exception>(() => store.add(new Item("D"))).Message);
            store.Remove(new Item("A"));
            Assert.Null(store.Get(new Item("A")));
            // Removing A frees a slot, so D now fits.
            store.add(new Item("D"));
            Assert.NotNull(store.Get(new Item("D")));
        }

        [Fact]
        public void QueueStoreIsFirstInFirstOut()
        {
            IStoreQueue queue = StoreFactory.CreateQueueStore("q");
            Item a = new Item("A"), b = new Item("B"), c = new Item("C");
            queue.Enqueue(a);
            queue.Enqueue(b);
            queue.Enqueue(c);
            Assert.Equal(new object[] { a, b, c }, queue.GetItemList());
            Assert.Same(a, queue.Dequeue());
            Assert.Null(a.Next);
            Assert.Null(b.Prev);
            Assert.Same(b, queue.Dequeue());
            Assert.Same(c, queue.Dequeue());
            // An empty queue returns null instead of throwing.
            Assert.Null(queue.Dequeue());
            Assert.Empty(queue.GetItemList());
            // Re-enqueueing a dequeued item works once its links have been cleared.
            queue.Enqueue(b);
            Assert.Equal(new object[] { b }, queue.GetItemList());
        }

        [Fact]
        public void HashContainerFindsRawKeys()
        {
            HashContainer<int, string> container = HashContainer<int, string>.CreateHashContainer();
            Assert.True(container.Add(7, "seven"));
            // A duplicate Add returns false and leaves "seven" in place.
            Assert.False(container.Add(7, "again"));
            Assert.Equal("seven", container.Get(7));
            Assert.True(container.Contains(7));
            Assert.True(container.Update(7, "SEVEN"));
            // Update only changes existing keys; AddUpdate below inserts or overwrites.
            Assert.False(container.Update(8, "eight"));
            container.AddUpdate(7, "7");
            container.AddUpdate(8, "8");
            // A UniqueDescriptor made from the raw key finds the same entry as the raw key.
            Assert.Equal("7", container.Get(UniqueDescriptor<int>.New(7)));
            // Get with no key returns every value: keys 7 and 8.
            Assert.Equal(2, container.Get().Length);
            Assert.True(container.Remove(7));
            Assert.False(container.Remove(7));
            Assert.Null(container.Get(7));
            container.Clear();
            Assert.Empty(container.Get());
        }
    }
}
