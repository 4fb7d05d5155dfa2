/// <summary>
/// Wraps a COM IEnumVARIANT as a lazily evaluated IEnumerable&lt;T&gt; that fetches one VARIANT per
/// step and casts it to T. ToEnumerable returns a ComEnumerator in state -2. GetEnumerator reuses
/// that same object when it is first called on the creating thread, and creates a fresh one
/// otherwise. MoveNext then drives a small state machine: 0 resets the COM cursor, 1 advances, and
/// any other state ends enumeration. Every enumerator from one sequence gets the same IEnumVARIANT
/// reference, so starting a new enumeration resets the shared cursor.
/// </summary>
static class ComEnumerableExtensions {
  public static System.Collections.Generic.IEnumerable<T> ToEnumerable<T>(this System.Runtime.InteropServices.ComTypes.IEnumVARIANT
  source) {
    return new ComEnumerator<T>(-2) { comEnumerator = source };
  }

  private sealed class ComEnumerator<T> :
  System.Collections.Generic.IEnumerable<T>,
  System.Collections.IEnumerable,
  System.Collections.Generic.IEnumerator<T>, System.IDisposable,
  System.Collections.IEnumerator {
    /// <summary>
    /// -2 means not yet enumerated, 0 means ready to start, 1 means an item was just yielded, and
    /// -1 means inside MoveNext or finished.
    /// </summary>
    private int state;

    private T current;

    private int initialThreadId;

    private System.Runtime.InteropServices.ComTypes.IEnumVARIANT enumerator;

    public System.Runtime.InteropServices.ComTypes.IEnumVARIANT comEnumerator;

    private int fetched;

    private object[] buffer;

    private int index;

    public ComEnumerator(int state) {
      this.state = state;
      initialThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
    }

    void System.IDisposable.Dispose() { }

    bool System.Collections.IEnumerator.MoveNext() {
      bool fetch;
      switch (state) {
        case 0:
          state = -1;
          enumerator.Reset();
          fetch = true;
          break;
        case 1:
          state = -1;
          index++;
          fetch = false;
          break;
        default:
          return false;
      }
      while (true) {
        if (fetch) {
          buffer = new object[1];
          System.IntPtr fetchedPointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
            System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)));
          // Requests a single element; Next writes the count it actually delivered to
          // fetchedPointer, which is why the pointer is read before it is freed.
          enumerator.Next(buffer.Length, buffer, fetchedPointer);
          fetched = System.Runtime.InteropServices.Marshal.ReadInt32(fetchedPointer);
          System.Runtime.InteropServices.Marshal.FreeCoTaskMem(fetchedPointer);
          index = 0;
        }
        // After an item is yielded, the next call raises index to 1, which fails this test and
        // triggers another fetch; when Next delivers 0, the loop returns false and state stays -1.
        if (index < System.Math.Min(fetched, buffer.Length)) {
          current = (T)buffer[index];
          state = 1;
          return true;
        }
        buffer = null;
        if (fetched <= 0)
          return false;
        fetch = true;
      }
    }

    T System.Collections.Generic.IEnumerator<T>.Current { get { return current; } }

    void System.Collections.IEnumerator.Reset() {
      throw new System.NotSupportedException();
    }

    object System.Collections.IEnumerator.Current { get { return current; } }

    System.Collections.Generic.IEnumerator<T>
    System.Collections.Generic.IEnumerable<T>.GetEnumerator() {
      ComEnumerator<T> result;
      if (state == -2 && initialThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId) {
        state = 0;
        result = this;
      } else {
        result = new ComEnumerator<T>(0);
      }
      result.enumerator = comEnumerator;
      return result;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return ((System.Collections.Generic.IEnumerable<T>)this).GetEnumerator();
    }
  }
}
