using System;

namespace Midafen.Tmd
{
	/// <summary>
	/// A link of a doubly linked list.
	/// </summary>
	public class Link
	{
		private Link previous;
		private Link next;
		private object data;
		
		/// <summary>
		/// Creates a new <see cref="Link"/>.
		/// </summary>
		/// <param name="previous">the <see cref="Link"/> before this one</param>
		/// <param name="data">the data to store</param>
		public Link(Link previous, object data)
		{
			this.data = data;
			this.previous = previous;
			// This constructor links the new node after previous. Any old previous.Next is
			// overwritten, not spliced.
			if(previous != null) previous.Next = this;
		}
		
		/// <param name="data">the data to store</param>
		/// <param name="next">the <see cref="Link"/> after this one</param>
		public Link(object data, Link next)
		{
			this.data = data;
			this.next = next;
			// This constructor links the new node before next, overwriting next.Previous.
			if(next != null) next.Previous = this; 
		}

		/// <summary>
		/// Gets or sets the previous <see cref="Link"/>.
		/// </summary>
		public Link Previous
		{
			get{return this.previous;}
			set{this.previous = value;}
		}
		
		/// <summary>
		/// Gets or sets the next <see cref="Link"/>.
		/// </summary>
		public Link Next
		{
			get{return this.next;}
			set{this.next = value;}
		}
		
		/// <summary>
		/// Gets or sets the data stored in this <see cref="Link"/>.
		/// </summary>
		public object Data
		{
			get{return this.data;}
			set{this.data = value;}
		}
	}
	
	public class LinkedList
	{
		/// <summary>
		/// Creates a new <see cref="LinkedList"/>.
		/// </summary>
		/// <param name="old">the other linked list to create this one from</param>
		/// <returns>the new linked list</returns>
		public static Link CreateFromLinkedList(Link old)
		{
			// The copy starts at the passed node, then prepends earlier nodes and appends later
			// ones. The returned Link is the copy of the passed node, not the list head.
			Link first = new Link(null,old.Data);
			Link newPassedPoint = first;
			Link passedPoint = old;
			for( ; old.Previous != null; old = old.Previous)
			{
				// Each earlier item becomes the new head. For old list A-B-C passed at B, A is
				// prepended before the copied B.
				first = new Link(old.Previous.Data,first);
			}
			first = newPassedPoint;
			old = passedPoint;
			for( ; old.Next != null; old = old.Next)
			{
				// Later items are appended after the copy of the passed node.
				first = new Link(first,old.Next.Data);
			}
			return newPassedPoint;
		}

		/// <summary>
		/// Creates a new <see cref="LinkedList"/>.
		/// </summary>
		/// <param name="objArr">the objects to link, in order</param>
		/// <returns>the new linked list</returns>
		public static Link CreateFromArray(object[] objArr)
		{
			Link first = null;
			// A null or empty array gives null.
			if(objArr != null && objArr.Length > 0)
			{
				foreach(object obj in objArr)
				{		
					first = new Link(first,obj);
				}
				// Go to first link.
				while(first.Previous != null)
				{
					first = first.Previous;
				}
			}
			return first;
		}
		
		/// <summary>
		/// Creates a circular <see cref="LinkedList"/>.
		/// </summary>
		/// <param name="objArr">the objects to link, in order</param>
		/// <param name="isCircular">to make circular or not</param>
		/// <returns>the new linked list</returns>
		public static Link CreateFromArray(Object[] objArr, bool isCircular)
		{
			Link first = null;
			if(objArr != null && objArr.Length > 0)
			{
				first = CreateFromArray(objArr);
				Link last = first;
				while(last.Next != null)
				{
					last = last.Next;
				}
				// With isCircular, the ends are joined so that Next and Previous never return null.
				// Code that walks such a list must stop by identity.
				if(isCircular)
				{
					last.Next = first;
					first.Previous = last;
				}
			}
			return first;
		}

		/// <summary>
		/// Removes a link from a list.
		/// </summary>
		/// <param name="link">the link to remove</param>
		public static void Remove(Link link)
		{
			// The removed link keeps its own pointers, and a head or tail reference held elsewhere
			// is not updated.
			if(link.Previous != null) link.Previous.Next = link.Next;
			if(link.Next != null) link.Next.Previous = link.Previous;
		}
	}
	
	/// <summary>
	/// A <see cref="System.Windows.Forms.MenuItem"/> storing its location 
	/// in a linked list.
	/// </summary>
	public class LocationMenuItem : System.Windows.Forms.MenuItem
	{
		private Link location;
		
		/// <param name="location">the location in the back/forward-list</param>
		/// <param name="onClick">the event to be called if the user chooses this 
		/// item</param>
		public LocationMenuItem(Link location, System.EventHandler onClick)
			: base("",onClick)
		{
			this.location = location;
			// The stored data is expected to be a string path, and the cast throws otherwise.
			this.Text = (string)location.Data;
		}
		
		/// <summary>
		/// Gets the location of this <see cref="LocationMenuItem"/>.
		/// </summary>
		public Link Location
		{
			get{return this.location;}
		}
	}
}
