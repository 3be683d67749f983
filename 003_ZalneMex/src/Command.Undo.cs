/*
 * Keeps a linear history of edits as a list of entries with a cursor marking the last applied one.
 * Recording methods build an entry and pass it to Add, which drops the redo tail before appending.
 * RunUndo and RunRedo both call Run, which swaps the object's current state with the state stored
 * in the entry, so each entry serves as its own undo and redo. Properties are read and written by
 * reflection or through the IUndo interfaces, and Update publishes can-undo and can-redo flags to
 * GlobalChange under this history's name after every change.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZalneMex
  {
  public class UndoHistory
    {
    /// <summary>
    /// Key passed to GlobalChange, so each history's undo and redo flags are reported under its own
    /// name.
    /// </summary>
    String MyName;

    List<UndoItem> MyItems = new List<UndoItem>();
    /// <summary>
    /// Index of the last applied entry, with -1 meaning nothing to undo, and entries after it form
    /// the redo tail. Example: with 3 entries at position 2, undo is possible but redo is not;
    /// after one undo the position is 1 and redo runs entry 2.
    /// </summary>
    int CurrentPosition = -1;

    public UndoHistory(String NewName)
      {
      MyName = NewName;
      }

    /// <summary>
    /// Clear disposes the disposable old values that no live list holds before emptying the list. It then
    /// reports that neither undo nor redo is possible.
    /// </summary>
    public void Clear()
      {
      CurrentPosition = -1;
      UndoItem TempUI = null;
      for (int I = 0; I < MyItems.Count; ++I)
        {
        TempUI = MyItems[I];
        for (int C = 0; C < TempUI.OldValue.Length; ++C)
          {
          if (TempUI.OldValue[C] is IDisposable && OwnsOldValues(TempUI)) ((IDisposable)TempUI.OldValue[C]).Dispose();
          }
        }
      MyItems.Clear();
      Update();
      }

    /// <summary>
    /// Added and moved items stay in a live list, so only other entries own their old values.
    /// </summary>
    static bool OwnsOldValues(UndoItem Item)
      {
      return Item.Type != UndoType.AddItem && Item.Type != UndoType.MoveItem && Item.Type != UndoType.MoveFolderItem;
      }

    /// <summary>
    /// With an empty list and position -1, both flags are false; with 2 entries at position 0, both
    /// flags are true.
    /// </summary>
    void Update()
      {
      GlobalChange.SetCanUndo(MyName, (CurrentPosition > -1 && MyItems.Count > 0));
      GlobalChange.SetCanRedo(MyName, (CurrentPosition < MyItems.Count - 1 && MyItems.Count > 0));
      }

    void Add(UndoItem NewUI)
      {
      UndoItem TempUI = null;
      // Recording a new change discards every entry after the current position, which removes the
      // redo tail. Disposable old values in those entries that no live list holds are disposed,
      // because nothing can reach them any more.
      while (MyItems.Count > CurrentPosition + 1)
        {
        TempUI = MyItems[CurrentPosition + 1];
        Tools.WriteLine("Remove " + TempUI);
        for (int C = 0; C < TempUI.OldValue.Length; ++C)
          {
          if (TempUI.OldValue[C] is IDisposable && OwnsOldValues(TempUI)) 
            {
            ((IDisposable)TempUI.OldValue[C]).Dispose();
            Tools.WriteLine("Dispose " + TempUI.OldValue[C]);
            }
          }
        // The index stays the same on each pass because removal shifts later entries down into
        // that slot.
        MyItems.RemoveAt(CurrentPosition + 1);
        }
      MyItems.Add(NewUI);
      CurrentPosition++;
      Update();
      }

    /// <summary>
    /// Records an item that is already in the list at NewIndex. Undo removes NewOldValue and does
    /// not use Index; redo re-adds the value at Index.
    /// </summary>
    public void AddItem(Object NewOwner, int NewIndex, Object NewOldValue)
      {
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.AddItem;
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.Index = NewIndex;
      NewUI.OldValue = new Object[] { NewOldValue };
      Add(NewUI);
      }

    public void RenameItem(Object NewOwner, String OldName, String NewName)
      {
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.RenameItem;
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.OldValue = new Object[] { OldName };
      NewUI.OldValue2 = new Object[] { NewName };
      Add(NewUI);
      }

    public void RenameFolder(Object NewOwner, String OldName, String NewName)
      {
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.RenameFolder;
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.OldValue = new Object[] { OldName };
      NewUI.OldValue2 = new Object[] { NewName };
      Add(NewUI);
      }

    /// <summary>
    /// Records a move that has already happened from OldIndex to NewIndex within one owner.
    /// </summary>
    public void MoveItem(Object NewOwner, int OldIndex, int NewIndex, Object NewOldValue)
      {
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.MoveItem;
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.Index = NewIndex;
      NewUI.OldIndex = OldIndex;
      NewUI.OldValue = new Object[] { NewOldValue };
      Add(NewUI);
      return;
      }

    /// <summary>
    /// Records a move of NewOldValue out of NewOldOwner at OldIndex into NewOwner at NewIndex.
    /// </summary>
    public void MoveFolderItem(Object NewOldOwner, Object NewOwner, int OldIndex, int NewIndex, Object NewOldValue)
      {
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.MoveFolderItem;
      NewUI.OldOwner = new Object[] { NewOldOwner };
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.Index = NewIndex;
      NewUI.OldIndex = OldIndex;
      NewUI.OldValue = new Object[] { NewOldValue };
      Add(NewUI);
      return;
      }

    /// <summary>
    /// Once the item is removed, only this entry holds it, so OwnsOldValues lets its disposable
    /// value be disposed when the entry is discarded.
    /// </summary>
    public void RemoveItem(Object NewOwner, int NewIndex, Object NewOldValue)
      {
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.RemoveItem;
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.Index = NewIndex;
      NewUI.OldValue = new Object[] { NewOldValue };
      Add(NewUI);
      }

    /// <summary>
    /// Must be called before the property changes, because the old value is read now. When the
    /// newest entry has no redo tail and already records the same owner and property, nothing is
    /// added, so a run of edits collapses into one step that restores the value from before the
    /// first edit.
    /// </summary>
    public void ChangeProperty(Object NewOwner, String NewProperty)
      {
      if (CurrentPosition > -1 && CurrentPosition == MyItems.Count - 1)
        {
        UndoItem TempUI = MyItems[CurrentPosition];
        if (MatchObjects(TempUI.Owner, new Object[] { NewOwner }) && TempUI.Property == NewProperty) return;
        }
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.ChangeProperty;
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.Property = NewProperty;
      NewUI.OldValue = GetValues(NewUI.Owner, NewProperty);
      Add(NewUI);
      }


    /// <summary>
    /// OldIndex holds the element index for this entry type, and an entry is merged only when that
    /// index also matches.
    /// </summary>
    public void ChangeIndexProperty(Object NewOwner, int Index, String NewProperty)
      {
      if (CurrentPosition > -1 && CurrentPosition == MyItems.Count - 1)
        {
        UndoItem TempUI = MyItems[CurrentPosition];
        if (TempUI.OldIndex == Index && MatchObjects(TempUI.Owner, new Object[] { NewOwner }) && TempUI.Property == NewProperty) return;
        }
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.ChangeIndexProperty;
      NewUI.OldIndex = Index;
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.Property = NewProperty;
      NewUI.OldValue = GetIndexValues(NewUI.Owner, Index, NewProperty);
      Add(NewUI);
      }

    /// <summary>
    /// Compares elements by reference and in order, and two null arrays count as equal. Example:
    /// [a, b] against [b, a] returns false.
    /// </summary>
    bool MatchObjects(Object[] A, Object[] B)
      {
      if (A == null|| B == null) return (A == B);
      if (A.Length != B.Length) return false;
      for (int I = 0; I < A.Length; ++I)
        if (A[I] != B[I])
          return false;
      return true;
      }

    /// <summary>
    /// Stores the caller's array itself as Owner, so later changes to that array also change the
    /// entry.
    /// </summary>
    public void ChangeProperty(Object[] NewOwner, String NewProperty)
      {
      if (CurrentPosition > -1 && CurrentPosition == MyItems.Count - 1)
        {
        UndoItem TempUI = MyItems[CurrentPosition];
        if (MatchObjects(TempUI.Owner, NewOwner) && TempUI.Property == NewProperty) return;
        }
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.ChangeProperty;
      NewUI.Owner = NewOwner;
      NewUI.Property = NewProperty;
      NewUI.OldValue = GetValues(NewOwner, NewProperty);
      Add(NewUI);
      }

    public void ChangeTwoProperties(Object NewOwner, String NewProperty, String NewProperty2)
      {
      if (CurrentPosition > -1 && CurrentPosition == MyItems.Count - 1)
        {
        UndoItem TempUI = MyItems[CurrentPosition];
        if (MatchObjects(TempUI.Owner, new Object[] { NewOwner }) && TempUI.Property == NewProperty && TempUI.Property2 == NewProperty2) return;
        }
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.ChangeTwoProperties;
      NewUI.Owner = new Object[] { NewOwner };
      NewUI.Property = NewProperty;
      NewUI.OldValue = GetValues(NewUI.Owner, NewProperty);
      NewUI.Property2 = NewProperty2;
      NewUI.OldValue2 = GetValues(NewUI.Owner, NewProperty2);
      Add(NewUI);
      }

    public void ChangeTwoProperties(Object[] NewOwner, String NewProperty, String NewProperty2)
      {
      if (CurrentPosition > -1 && CurrentPosition == MyItems.Count - 1)
        {
        UndoItem TempUI = MyItems[CurrentPosition];
        if (MatchObjects(TempUI.Owner, NewOwner) && TempUI.Property == NewProperty && TempUI.Property2 == NewProperty2) return;
        }
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.ChangeTwoProperties;
      NewUI.Owner = NewOwner;
      NewUI.Property = NewProperty;
      NewUI.OldValue = GetValues(NewUI.Owner, NewProperty);
      NewUI.Property2 = NewProperty2;
      NewUI.OldValue2 = GetValues(NewUI.Owner, NewProperty2);
      Add(NewUI);
      }

    /// <summary>
    /// Takes old values from the caller instead of reading them, so it can be recorded after both
    /// properties have already changed.
    /// </summary>
    public void ChangeTwoProperties(Object[] NewOwner, String NewProperty, Object[] NewOldValue, String NewProperty2, Object[] NewOldValue2)
      {
      if (CurrentPosition > -1 && CurrentPosition == MyItems.Count - 1)
        {
        UndoItem TempUI = MyItems[CurrentPosition];
        if (MatchObjects(TempUI.Owner, NewOwner) && TempUI.Property == NewProperty && TempUI.Property2 == NewProperty2) return;
        }
      UndoItem NewUI = new UndoItem();
      NewUI.Type = UndoType.ChangeTwoProperties;
      NewUI.Owner = NewOwner;
      NewUI.Property = NewProperty;
      NewUI.OldValue = NewOldValue;
      NewUI.Property2 = NewProperty2;
      NewUI.OldValue2 = NewOldValue2;
      Add(NewUI);
      }

    /// <summary>
    /// Applies the entry at the cursor and then steps back. It returns that entry's owners, or null
    /// when there is nothing to undo.
    /// </summary>
    public Object RunUndo()
      {
      if (CurrentPosition > -1)
        {
        Object Result = Run(MyItems[CurrentPosition]);
        CurrentPosition--;
        Update();
        return Result;
        }
      return null;
      }

    /// <summary>
    /// Steps forward first and then applies that entry, which reverses the order used by RunUndo.
    /// </summary>
    public Object RunRedo()
      {
      if (CurrentPosition < MyItems.Count - 1)
        {
        CurrentPosition++;
        Object Result = Run(MyItems[CurrentPosition]);
        Update();
        return Result;
        }
      return null;
      }

    /// <summary>
    /// Returns one slot per owner. A null owner, or a property missing on that owner's runtime
    /// type, leaves null in its slot, and owners of different types each resolve the property
    /// separately.
    /// </summary>
    Object[] GetValues(Object[] Owners, String Property)
      {
      Object[] Results = new object[Owners.Length];
      PropertyInfo TempPI;
      for (int C = 0; C < Results.Length; ++C)
        {
        if (Owners[C] != null)
          {
          TempPI = Owners[C].GetType().GetProperty(Property);
          if (TempPI != null) Results[C] = TempPI.GetValue(Owners[C], null);
          }
        }
      return Results;
      }

    /// <summary>
    /// Values must have at least as many slots as Owners. Owners that are null, or that lack the
    /// property, are skipped.
    /// </summary>
    void SetValues(Object[] Owners, String Property, Object[] Values)
      {
      for (int C = 0; C < Owners.Length; ++C)
        {
        if (Owners[C] != null)
          {
          PropertyInfo TempPI = Owners[C].GetType().GetProperty(Property);
          if (TempPI != null) TempPI.SetValue(Owners[C], Values[C], null);
          }
        }
      }

    /// <summary>
    /// Each non-null owner must implement IUndoIndexedProperties, or the cast throws
    /// InvalidCastException.
    /// </summary>
    Object[] GetIndexValues(Object[] Owners, int Index, String Property)
      {
      Object[] Results = new object[Owners.Length];
      for (int C = 0; C < Results.Length; ++C)
        {
        if (Owners[C] != null) Results[C] = ((IUndoIndexedProperties)Owners[C]).GetProperty(Property, Index);
        }
      return Results;
      }

    void SetIndexValues(Object[] Owners, int Index, String Property, Object[] Values)
      {
      for (int C = 0; C < Owners.Length; ++C)
        ((IUndoIndexedProperties)Owners[C]).SetProperty(Property, Index, Values[C]);
      }

    /// <summary>
    /// Each case restores the stored state and keeps the state it replaced, so running the same
    /// entry twice returns to the start. Example: Width is recorded at 10 and then set to 20. Undo
    /// reads 20, sets 10 and stores 20; redo reads 10, sets 20 and stores 10.
    /// </summary>
    Object Run(UndoItem UI)
      {
      switch (UI.Type)
        {
        case UndoType.ChangeTwoProperties:
          {
          Object[] TempValue = GetValues(UI.Owner, UI.Property);
          Object[] TempValue2 = GetValues(UI.Owner, UI.Property2);
          SetValues(UI.Owner, UI.Property, UI.OldValue);
          SetValues(UI.Owner, UI.Property2, UI.OldValue2);
          UI.OldValue = TempValue;
          UI.OldValue2 = TempValue2;
          break;
          }
        case UndoType.ChangeProperty:
          {
          Object[] TempValue = GetValues(UI.Owner, UI.Property);
          SetValues(UI.Owner, UI.Property, UI.OldValue);
          UI.OldValue = TempValue;
          break;
          }
        case UndoType.ChangeIndexProperty:
          {
          Object[] TempValue = GetIndexValues(UI.Owner, UI.OldIndex, UI.Property);
          SetIndexValues(UI.Owner, UI.OldIndex, UI.Property, UI.OldValue);
          UI.OldValue = TempValue;
          break;
          }
        // Flips the type so the next Run re-adds the value. The flip also makes OwnsOldValues
        // treat the removed value as owned by this entry from then on.
        case UndoType.AddItem:
          for (int C = 0; C < UI.Owner.Length; ++C) ((IUndoItemList)UI.Owner[C]).RemoveItem(UI.OldValue[C]);
          UI.Type = UndoType.RemoveItem;
          break;
        case UndoType.RemoveItem:
          for (int C = 0; C < UI.Owner.Length; ++C) ((IUndoItemList)UI.Owner[C]).AddItem(UI.Index, UI.OldValue[C]);
          UI.Type = UndoType.AddItem;
          break;
        // Example: an item moved from 2 to 5. Undo removes it, re-inserts it at 2, and swaps the
        // indices to OldIndex 5 and Index 2, so redo puts it back at 5.
        case UndoType.MoveItem:
          {
          for (int C = 0; C < UI.Owner.Length; ++C)
            {
            ((IUndoItemList)UI.Owner[C]).RemoveItem(UI.OldValue[C]);
            ((IUndoItemList)UI.Owner[C]).AddItem(UI.OldIndex, UI.OldValue[C]);
            }
          int Temp = UI.OldIndex;
          UI.OldIndex = UI.Index;
          UI.Index = Temp;
          }
          break;
        // Removes the value from the current owner and inserts it into the previous owner at
        // OldIndex. A moved value that is itself a list gets its ParentItem reset to that owner.
        // Owners and indices are then swapped so the next Run moves it back.
        case UndoType.MoveFolderItem:
          {
          for (int C = 0; C < UI.Owner.Length; ++C)
            {
            ((IUndoItemList)UI.Owner[C]).RemoveItem(UI.OldValue[C]);
            ((IUndoItemList)UI.OldOwner[C]).AddItem(UI.OldIndex, UI.OldValue[C]);
            if (UI.OldValue[C] is IUndoItemList) ((IUndoItemList)UI.OldValue[C]).ParentItem = UI.OldOwner[C];
            }
          int Temp = UI.OldIndex;
          UI.OldIndex = UI.Index;
          UI.Index = Temp;
          Object[] TempA = UI.OldOwner;
          UI.OldOwner = UI.Owner;
          UI.Owner = TempA;
          }
          break;
        // OldValue2 holds the current name and OldValue the name to restore, so RenameItem is
        // called from the current name to the old one, and the swap prepares the reverse rename.
        case UndoType.RenameItem:
          for (int C = 0; C < UI.Owner.Length; ++C) 
            ((IUndoNamedItem)UI.Owner[C]).RenameItem((String)UI.OldValue2[C], (String)UI.OldValue[C]);
          {
          Object[] Temp = UI.OldValue;
          UI.OldValue = UI.OldValue2;
          UI.OldValue2 = Temp;
          }
          break;
        case UndoType.RenameFolder:
          for (int C = 0; C < UI.Owner.Length; ++C)
            ((IUndoNamedFolder)UI.Owner[C]).RenameFolder((String)UI.OldValue2[C], (String)UI.OldValue[C]);
          {
          Object[] Temp = UI.OldValue;
          UI.OldValue = UI.OldValue2;
          UI.OldValue2 = Temp;
          }
          break;
        }
      // Returned after any swap, so for MoveFolderItem this is the owner that now holds the item.
      return UI.Owner;
      }
    }

  /// <summary>
  /// One shape serves every undo type, and each type uses only some fields. OldIndex also holds the
  /// element index for ChangeIndexProperty.
  /// </summary>
  class UndoItem
    {
    public UndoType Type;
    public Object[] Owner = null;
    public Object[] OldValue = null;
    public Object[] OldValue2 = null;
    public Object[] OldOwner = null;
    public String Property = null;
    public String Property2 = null;
    public int Index;
    public int OldIndex;
    }

  /// <summary>
  /// Pairs a name with an object. Disposing the pair disposes the wrapped object when that object
  /// is disposable.
  /// </summary>
  public class UndoNameObject : IDisposable
    {
    public String Name;
    public Object Object;
    public UndoNameObject(String NewName, Object NewObject)
      {
      Name = NewName;
      Object = NewObject;
      }

    public void Dispose()
      {
      if (Object != null && Object is IDisposable) ((IDisposable)Object).Dispose();
      }
    }
  }
