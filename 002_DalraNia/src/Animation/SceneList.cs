namespace DalraNia.Animation
{
	using System.Collections.Generic;

	/// <summary>
	/// A list of scenes, which allows temporary names
	/// </summary>
	internal class SceneList
	{
		/// <summary>
		/// Pending names are kept apart from the scenes until ApplyTempNames, so a cancelled edit
		/// leaves the real names alone.
		/// </summary>
		private Dictionary<Scene, string> MyTempNames = new Dictionary<Scene, string>();
		private List<Scene> MyValue = new List<Scene>();

		/// <summary>
		/// Create a default scene list
		/// </summary>
		public SceneList()
		{
		}
		
		public SceneList(ISceneHolder NewMovie)
		{
			for (int I=0; I<NewMovie.SceneCount; I++)
			{
				MyValue.Add(NewMovie[I]);
			}
		}
		
		public void SetTempName(Scene NewScene, string NewName)
		{
			if (MyTempNames.ContainsKey(NewScene))
			{
				MyTempNames[NewScene] = NewName;
			}
			else
			{
				MyTempNames.Add(NewScene, NewName);
			}
		}

		public string GetTempName(Scene NewScene)
		{
			if (MyTempNames.ContainsKey(NewScene))
			{
				return MyTempNames[NewScene];
			}
			// A scene with no pending name shows its current name.
			return NewScene.Name;
		}

		public void ApplyTempNames()
		{
			for (int I=0; I<MyValue.Count; I++)
			{
				if (MyTempNames.ContainsKey(MyValue[I]))
				{
					// Pending names for scenes no longer in the list are skipped.
					MyValue[I].Name = MyTempNames[MyValue[I]];
				}
			}
		}

		/// <summary>
		/// Makes sure at least one scene is chosen when the list isn't empty, by choosing the first
		/// scene if none is.
		/// </summary>
		public void ChooseAny()
		{
			if (MyValue.Count>0)
			{
				for (int I=0; I<MyValue.Count; I++)
				{
					if (MyValue[I].Chosen==true)
					{
						return;
					}
				}
				MyValue[0].Chosen = true;
			}
		}

		/// <summary>
		/// Remove a scene with the given index
		/// </summary>
		public void Remove(int Index)
		{
			MyValue.RemoveAt(Index);
			ChooseAny();
		}
		
		/// <summary>
		/// Duplicate the scene with the given index
		/// </summary>
		public Scene Duplicate(int Index)
		{
			// The copy goes at the end of the list and gets a unique name.
			Scene S, Source = MyValue[Index];
	
			S = Source.Duplicate();
	
			MyValue.Add(S);
	
			string CopyText = ZalneMex.Languages.Lang.Get("Copy");
			string NameBase = Source.Name;
			// Removes an existing " Copy(n)" suffix, so copying "Intro Copy(1)" gives "Intro
			// Copy(2)" rather than a nested suffix.
			int CopyIndex = NameBase.IndexOf(" "+CopyText+"(");
			if (CopyIndex>-1 && NameBase.EndsWith(")"))
			{
				NameBase = NameBase.Substring(0, CopyIndex);
			}
			
			int CopyNumber = 0;
			bool FoundIt;
			// Counts up from 1 until no scene has that name, so the first free number is used.
			do 
			{
				FoundIt = false;
				CopyNumber++;
				for (int I=0; I<MyValue.Count; I++)
				{
					if (MyValue[I].Name==NameBase+" "+CopyText+"("+CopyNumber+")")
					{
						FoundIt = true;
						break;
					}
				}
			} while (FoundIt==true);
	
			S.Name = NameBase+" "+CopyText+"("+CopyNumber+")";
		
			return S;
		}
		
		/// <summary>
		/// Move the given scene to the top
		/// </summary>
		public void MoveToTop(int Index)
		{
			Scene S = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Insert(0, S);
		}
		
		/// <summary>
		/// Move the given scene to the end 
		/// </summary>
		public void MoveToEnd(int Index)
		{
			Scene S = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Add(S);
		}
		
		/// <summary>
		/// Move the given scene up
		/// </summary>
		public void MoveUp(int Index)
		{
			Scene S = MyValue[Index];
			MyValue.RemoveAt(Index);
			// Index 0 gives Insert(-1), which throws after the scene is already removed; callers
			// must pass an index above 0.
			MyValue.Insert(Index-1, S);
		}
		
		/// <summary>
		/// Move the given scene down
		/// </summary>
		public void MoveDown(int Index)
		{
			Scene S = MyValue[Index];
			MyValue.RemoveAt(Index);
			// The last index gives Insert(Count+1), which throws; callers must pass an index below
			// the last one.
			MyValue.Insert(Index+1, S);
		}
		
		/// <summary>
		/// Move the given scene
		/// </summary>
		public void Move(int FromIndex, int ToIndex)
		{
			Scene S = MyValue[FromIndex];
			MyValue.RemoveAt(FromIndex);
			// ToIndex counts positions after the scene is removed.
			MyValue.Insert(ToIndex, S);
		}

		/// <summary>
		/// The count of scenes contained
		/// </summary>
		public int Count
		{
			get
			{
				return MyValue.Count;
			}
		}

		/// <summary>
		/// Retrieves the scene with the given index.
		/// </summary>
		/// <param name="Index">The index of the scene within the list.</param>
		public Scene this[int Index]
		{
			set
			{
				MyValue[Index] = value;
			}
			get
			{
				return MyValue[Index];
			}
		}
		
		/// <summary>	
		/// The list of scenes.
		/// </summary>
		public List<Scene> Value
		{
			get
			{
				return MyValue;
			}
			set
			{
				MyValue = value;
			}
		}
		
		public override int GetHashCode()
		{
			return MyValue.GetHashCode();
		}

		/// <summary>
		/// Overrides the <see cref="Object.Equals(object)"/> method to return whether two SceneList objects are equal.
		/// </summary>
		/// <seealso cref="Object.Equals(object)"/>
		public override bool Equals(object obj)
		{
			// Equals checks that both hold the same list instance, while == compares the scenes
			// one by one. The two can give different answers.
			return obj is SceneList && ((SceneList)obj).Value==MyValue;
		}
		

		/// <summary>
		/// Overloaded == operator
		/// </summary>
		public static bool operator==(SceneList x, SceneList y)
		{
			if ((object)x==null && (object)y!=null) 
			{
				return false;
			}
			if ((object)y==null && (object)x!=null) 
			{
				return false;
			}
			if ((object)x==null && (object)y==null) 
			{
				return true;
			}
			if (x.Value.Count!=y.Value.Count)
			{
				return false;
			}
			else
			{
				for (int I=0; I<x.Value.Count; I++)
				{
					// Scenes are compared by reference, in order.
					if ((object)x.Value[I]!=(object)y.Value[I])
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Overloaded != operator
		/// </summary>
		public static bool operator!=(SceneList x, SceneList y)
		{
			return !(x==y);
		}
	
		/// <summary>
		/// Overrides the <see cref="Object.ToString()"/> method to return a text representation of the current object.
		/// </summary>
		/// <seealso cref="Object.ToString()"/>
		public override string ToString()
		{
			return "SceneList ["+MyValue.Count+" Scenes]";
		}
	}
}
