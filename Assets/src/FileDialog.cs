/*
 * Browses one directory at a time and lets the user pick one file, or several files when
 * multipleSelect is set, which are then handed to a callback. The static Create methods attach the
 * dialog to the global object, store the extension filter and callback, and load the start
 * directory. SetCurrentDirectory rebuilds the entry list with subdirectories first, then matching
 * files, plus the breadcrumb buttons. The draw methods record clicks as selection state and
 * request flags. Update turns those flags into navigation, a callback or closing the box.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;


/// <summary>
/// One row of the listing, holding either a directory (isSubDirectory true, fileInfo null) or a
/// file (directoryInfo null), plus its selection flag.
/// </summary>
public class FileDialogDirectoryEntry{

	public bool isSubDirectory;
	public DirectoryInfo directoryInfo;
	public FileInfo fileInfo;
	
	public bool selected;

	public FileDialogDirectoryEntry(bool isSubDirectory, DirectoryInfo directoryInfo, FileInfo fileInfo){
		this.isSubDirectory = isSubDirectory;
		this.directoryInfo = directoryInfo;
		this.fileInfo = fileInfo;
	}

}

public class FileDialog : InfoBox {

	public bool isOpenDialog;
	public string[] extensions;
	public string extensionString = string.Empty;
	
	private List<FileDialogDirectoryEntry> fileEntryList = new List<FileDialogDirectoryEntry>();
	private List<FileDialogDirectoryEntry> selectedFileEntries = new List<FileDialogDirectoryEntry>();
	
	private DirectoryInfo currentDirectory;
	private DirectoryInfo[] parentDirectoryInfos;
	private string[] parentDirectoryStrings;
	
	private DirectoryInfo directoryChangeRequest = null;
	private bool actionRequest = false;
	
	private bool actionRequestPossible = false;
	
	private bool directorySelected = false;
	
	
	public Action<FileInfo> fileActionCallbackFunction = null;
	public Action<FileInfo[]> filesActionCallbackFunction = null;
	public bool multipleSelect;
	private float lastClickTime = -1;
	private System.Object lastClickedObject = null;
	private bool shiftControlAddItems = false;
	private int lastNonShiftSelectionIndex = -1;
	
	/// <summary>
	/// Builds the title filter text from the extensions. For example, {".png", ".jpg"} gives "*.png
	/// *.jpg". A null or empty array, or one that contains ".*", gives "*.*".
	/// </summary>
	public static void CreateOpenFileDialog(string directoryPath, System.Action<FileInfo> fileActionCallbackFunction, params string[] extensions){
		FileDialog fileDialog = GlobalControl.instanceGameObject.AddComponent<FileDialog>();
		fileDialog.isOpenDialog = true;
		fileDialog.extensions = extensions;
		fileDialog.fileActionCallbackFunction = fileActionCallbackFunction;
		fileDialog.SetCurrentDirectory(directoryPath);
		// The same null, empty or ".*" test is used in SetCurrentDirectory to skip filtering, so
		// the title and the listing agree.
		if(extensions == null || extensions.Length == 0 || Array.IndexOf(extensions, ".*") != -1) {
			fileDialog.extensionString = "*.*";
		}else{
			fileDialog.extensionString = "*" + extensions[0];
			for(int i = 1; i < extensions.Length; i++) {
				fileDialog.extensionString += " *" + extensions[i];
			}			
		}
	}

	/// <summary>
	/// Same setup as CreateOpenFileDialog, but it turns on multipleSelect and fills
	/// filesActionCallbackFunction, so Update reports an array of files.
	/// </summary>
	public static void CreateOpenMultipleFileDialog(string directoryPath, System.Action<FileInfo[]> filesActionCallbackFunction, params string[] extensions){
		FileDialog fileDialog = GlobalControl.instanceGameObject.AddComponent<FileDialog>();
		fileDialog.isOpenDialog = true;
		fileDialog.extensions = extensions;
		fileDialog.filesActionCallbackFunction = filesActionCallbackFunction;
		fileDialog.multipleSelect = true;
		fileDialog.SetCurrentDirectory(directoryPath);
		if(extensions == null || extensions.Length == 0 || Array.IndexOf(extensions, ".*") != -1) {
			fileDialog.extensionString = "*.*";
		}else{
			fileDialog.extensionString = "*" + extensions[0];
			for(int i = 1; i < extensions.Length; i++) {
				fileDialog.extensionString += " *" + extensions[i];
			}			
		}
	}

	public void SetCurrentDirectory(string directoryPath){
		// A null or empty path starts the dialog in Application.dataPath.
		if(directoryPath == null || directoryPath == string.Empty){
			directoryPath = Application.dataPath;
		}
	
		SetCurrentDirectory(new DirectoryInfo(directoryPath));
	}
	
	public void SetCurrentDirectory(DirectoryInfo directoryInfo){
		// A directory that does not exist is replaced by Application.dataPath rather than failing.
		if(!directoryInfo.Exists){
			directoryInfo = new DirectoryInfo(Application.dataPath);
		}
		try{
			// Listing the directory here probes for access. On UnauthorizedAccessException the
			// method returns before touching any state, so the previous directory, list and
			// selection stay shown.
			directoryInfo.GetFileSystemInfos();
		}catch(UnauthorizedAccessException){
			return;
		}
		currentDirectory = directoryInfo;
		
		fileEntryList.Clear();
		selectedFileEntries.Clear();
	
		// A new directory resets the range anchor and the add mode, so shift-clicks do not refer
		// to indices from the old list.
		shiftControlAddItems = true;
		lastNonShiftSelectionIndex = -1;
		
		DirectoryInfo[] directoryInfos = currentDirectory.GetDirectories();
		for(int i = 0; i < directoryInfos.Length; i++){
			fileEntryList.Add(new FileDialogDirectoryEntry(true, directoryInfos[i], null));
		}
		
		FileInfo[] fileInfos;
		
		FileInfo[] unfilteredFileInfos = currentDirectory.GetFiles();
		// Files are kept only when their Extension, which includes the dot, exactly equals an
		// entry of extensions. The array is filled up to counter and then trimmed to that length.
		if(extensions == null || extensions.Length == 0 || Array.IndexOf(extensions, ".*") != -1) {
			fileInfos = unfilteredFileInfos;
		}else{
			int counter = 0;
			fileInfos = new FileInfo[unfilteredFileInfos.Length];
			foreach(FileInfo info in unfilteredFileInfos) {
				if(Array.IndexOf(extensions, info.Extension) != -1){
					fileInfos[counter++] = info;
				}
			}
			Array.Resize<FileInfo>(ref fileInfos, counter);
		}
		for(int i = 0; i < fileInfos.Length; i++){
			fileEntryList.Add(new FileDialogDirectoryEntry(false, null, fileInfos[i]));
		}
		
		// Breadcrumb segments come from splitting the full path on the separator. For a drive or
		// filesystem root, the split is replaced by the single root name.
		parentDirectoryStrings = directoryInfo.FullName.Split(Path.DirectorySeparatorChar);
		if(directoryInfo.FullName == directoryInfo.Root.FullName){
			parentDirectoryStrings = new string[]{directoryInfo.Root.Name};
		}
			
		parentDirectoryInfos = new DirectoryInfo[parentDirectoryStrings.Length];
		string currentDirectoryString = string.Empty;
		// Button 0 always maps to the root. Button j maps to a DirectoryInfo built from the root
		// name followed by segments 1 through j.
		if(parentDirectoryStrings.Length > 0){
			currentDirectoryString = currentDirectory.Root.Name;
			parentDirectoryInfos[0] = currentDirectory.Root;
		}
		for(int j = 1; j < parentDirectoryStrings.Length; j++){
			currentDirectoryString += Path.DirectorySeparatorChar + parentDirectoryStrings[j];
			parentDirectoryInfos[j] = new DirectoryInfo(currentDirectoryString);
		}
		
		// Clearing lastClickedObject stops a click on the new list from pairing with a click on
		// the old one as a double click.
		lastClickedObject = null;
	}
	
	protected override string GetTitle(){
		return (isOpenDialog ? SystemTerm._open : SystemTerm._save_as) + " (" + extensionString + ")";
	}
	
	protected override void DrawAboveScrollableContent() {
		GUILayout.BeginHorizontal();
		for(int j = 0; j < parentDirectoryStrings.Length; j++){
			if(InfoBoxLayout.DrawButton(parentDirectoryStrings[j])){
				// Breadcrumb clicks only record a request. The list is rebuilt in Update, so
				// fileEntryList does not change while OnGUI iterates it.
				directoryChangeRequest = parentDirectoryInfos[j];
			}
		}
		GUILayout.EndHorizontal();
	}
	
	protected override void DrawMainContent(){
		float textHeight = Layout.global_style_text_height;
		bool isRepaintEvent = Event.current.type == EventType.Repaint;
		
		// directorySelected is recomputed on every GUI pass while walking the list, and both
		// DrawPanelContent and Update read it.
		directorySelected = false;
		int count = fileEntryList.Count;
		
		bool shiftPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		bool controlPressed = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
		
		for(int i = 0; i < count; i++){
			FileDialogDirectoryEntry fileEntry = fileEntryList[i];
			
			if(fileEntry.selected && fileEntry.isSubDirectory){
				directorySelected = true;
			}
			
			// Button / Selection
			if(GUILayout.Button("", fileEntry.selected ? Layout.global_style_file_selection_selected : Layout.global_style_file_selection,  GUILayout.ExpandWidth(true), GUILayout.Height(textHeight))){
				
				// A second click on the same entry within Settings.maxDoubleClickTimeDistance
				// seconds requests the action, the same as pressing Open.
				if(Time.time - lastClickTime < Settings.maxDoubleClickTimeDistance && lastClickedObject == fileEntry){
					actionRequest = true;
				}
				
				// The anchor for range selection moves on every click without shift. For example,
				// click entry 2, then shift-click entry 5: entries 2 through 5 become selected.
				if(!shiftPressed){
					lastNonShiftSelectionIndex = i;
				}
				
				if(multipleSelect && (shiftPressed || controlPressed)){
					if(shiftPressed){
						if(controlPressed){
							// Shift Selection
							if(lastNonShiftSelectionIndex != -1){
								int startIndex = Mathf.Min(i, lastNonShiftSelectionIndex);
								int endIndex = Mathf.Max(i, lastNonShiftSelectionIndex);
								for(int j = startIndex; j <= endIndex; j++){
									FileDialogDirectoryEntry selectionEntry = fileEntryList[j];
									selectionEntry.selected = shiftControlAddItems;
									if(shiftControlAddItems){
										if(!selectedFileEntries.Contains(selectionEntry)){
											selectedFileEntries.Add(selectionEntry);
										}
									}else{
										if(selectedFileEntries.Contains(selectionEntry)){
											selectedFileEntries.Remove(selectionEntry);
										}
									}
								}
							}
						}else{
							// Clear Selection
							shiftControlAddItems = true;
							for(int j = 0; j < selectedFileEntries.Count; j++){
								selectedFileEntries[j].selected = false;
							}
							selectedFileEntries.Clear();
							
							// Basic Selection
							if(lastNonShiftSelectionIndex != -1){
								int startIndex = Mathf.Min(i, lastNonShiftSelectionIndex);
								int endIndex = Mathf.Max(i, lastNonShiftSelectionIndex);
								for(int j = startIndex; j <= endIndex; j++){
									fileEntryList[j].selected = true;
									selectedFileEntries.Add(fileEntryList[j]);
								}
							}
						}
					}else{
						// Single Entry Selection / Unselection
						if(fileEntry.selected){
							fileEntry.selected = false;
							shiftControlAddItems = false;
							selectedFileEntries.Remove(fileEntry);
						}else{
							fileEntry.selected = true;
							shiftControlAddItems = true;
							selectedFileEntries.Add(fileEntry);
						}
					}
				}else{
					// Clear Selection
					shiftControlAddItems = true;
					for(int j = 0; j < selectedFileEntries.Count; j++){
						selectedFileEntries[j].selected = false;
					}
					selectedFileEntries.Clear();
					
					// Basic Selection
					selectedFileEntries.Add(fileEntry);
					fileEntry.selected = true;
				}
				
				lastClickTime = Time.time;
				lastClickedObject = fileEntry;
			}
			
			// Draw Text
			if(isRepaintEvent){
				Rect buttonRect = GUILayoutUtility.GetLastRect();
				Rect textRect = RectSupplier.Clone(buttonRect);
				
				textRect.xMin = buttonRect.x + buttonRect.height;
				GUI.DrawTexture(new Rect(buttonRect.x, buttonRect.y + 2, buttonRect.height - 4, buttonRect.height - 4), fileEntry.isSubDirectory ? Layout.icon_fileDialog_folder : Layout.icon_fileDialog_file);
				
				GUI.Label(textRect, fileEntry.isSubDirectory ? fileEntry.directoryInfo.Name : fileEntry.fileInfo.Name, Layout.global_style_text);
			}
		}
	}
	
	protected override void DrawPanelContent(){
		GUILayout.FlexibleSpace();
		
		if(InfoBoxLayout.DrawButton(SystemTerm._cancel, GUILayout.Width(panelRect.width*0.3f))){
			Close();
		}
		
		// Greyed out when nothing is selected
		bool defaultEnabled = GUI.enabled;
		bool enabled = true;
		// Open or Save is disabled when nothing is selected or when several entries are selected
		// and one of them is a directory. Update applies the same rule to actionRequest.
		if(selectedFileEntries.Count == 0){
			enabled = false;
		}else if(selectedFileEntries.Count > 1 && directorySelected){
			enabled = false;
		}
		if(!enabled){
			GUI.enabled = false;
		}
		if(InfoBoxLayout.DrawHighlightedButton(isOpenDialog ? SystemTerm._open : SystemTerm._save, GUILayout.Width(panelRect.width*0.3f)) ){
			actionRequest = true;
		}
		if(!enabled){
			// GUI.enabled is restored to its earlier value so later controls are not greyed out.
			GUI.enabled = defaultEnabled;
		}
	}

	public override void Awake () {
		SetOptions(1, true, false, true, true, true, false, true, true, true);
		SetCenteredRelativeBounds(0.2f, 0.2f);
		
		base.Awake();
	}	
	
	public override void Update(){
		
		// actionRequestPossible repeats the button's enable rule, so a double click cannot act on
		// a selection the button would refuse.
		actionRequestPossible = true;
		if(selectedFileEntries.Count == 0){
			actionRequestPossible = false;
		}else if(selectedFileEntries.Count > 1 && directorySelected){
			actionRequestPossible = false;
		}
		
		if(actionRequest){
			actionRequest = false;
			
			if(actionRequestPossible){
				// A single selected directory is opened instead of reported to a callback.
				if(selectedFileEntries.Count == 1 && directorySelected){
					directoryChangeRequest = selectedFileEntries[0].directoryInfo;
				}else if(multipleSelect){
					FileInfo[] fileInfos = new FileInfo[selectedFileEntries.Count];
					for(int i = 0; i < selectedFileEntries.Count; i++){
						fileInfos[i] = selectedFileEntries[i].fileInfo;
					}
					
					Debug.Log(fileInfos + " " + fileInfos.Length);
					
					if(filesActionCallbackFunction != null){
						filesActionCallbackFunction(fileInfos);
					}
					Close();
				}else{
					if(fileActionCallbackFunction != null){
						fileActionCallbackFunction(selectedFileEntries[0].fileInfo);
					}
					Close();
				}
			}
			
		}
		
		base.Update();
		
		// The directory change runs after base.Update and is cleared afterwards, so each request
		// is applied once.
		if(directoryChangeRequest != null){
			SetCurrentDirectory(directoryChangeRequest);
			directoryChangeRequest = null;
		}
	}
	
}
