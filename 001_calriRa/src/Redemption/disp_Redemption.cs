/*
 * Declares the managed side of a COM contract so that .NET code can call the Redemption library.
 * The two ComImport interfaces send each property and method call to the unmanaged object
 * registered under their GUID. The delegates describe the shapes of the callbacks that such
 * objects raise. A session exposes its stores, and it looks up messages, folders and stores by
 * entry ID strings, which are marshaled as BSTRs.
 */
namespace Redemption
{
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;


  /// <summary>
  /// Type equivalence matches on the scope GUID and the full name given here, so both strings must
  /// stay unchanged. This handler carries no arguments, so it only signals that the event happened.
  /// </summary>
  [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOFolderEvents_OnSearchCompleteEventHandler")]
  public delegate void IRDOFolderEvents_OnSearchCompleteEventHandler();

  /// <summary>
  /// No InterfaceType attribute is given, so the runtime treats this as a dual interface and binds
  /// calls through vtable slots in declaration order. Inserting or reordering members would shift
  /// later slots. The three lookup methods take an entry ID as a BSTR plus optional VARIANT
  /// arguments, which C# callers may omit. MAPIOBJECT crosses as a raw IUnknown in both directions.
  /// </summary>
  [ComImport]
  [TypeIdentifier]
  [Guid("E54C5168-AA8C-405F-9C14-A4037302BD9D")]
  public interface IRDOSession
  {
  /// DISPID: 3
    [DispId(3)]
    object MAPIOBJECT { [return: MarshalAs(UnmanagedType.IUnknown)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(3)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(3)] [param: In, MarshalAs(UnmanagedType.IUnknown)] set; }
  /// DISPID: 6
    [DispId(6)]
    RDOStores Stores { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(6)] get; }
  /// DISPID: 9
    [DispId(9)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Interface)]
    RDOMail GetMessageFromID([In] [MarshalAs(UnmanagedType.BStr)] string EntryIDMessage, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object EntryIDStore, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Flags);
  /// DISPID: 10
    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Interface)]
    RDOFolder GetFolderFromID([In] [MarshalAs(UnmanagedType.BStr)] string EntryIDFolder, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object EntryIDStore, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Flags);
  /// DISPID: 11
    [DispId(11)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Interface)]
    RDOStore GetStoreFromID([In] [MarshalAs(UnmanagedType.BStr)] string EntryIDStore, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Flags);
  }


  /// <summary>
  /// Only an entry ID string arrives, not a folder object, so a handler that needs the folder has
  /// to resolve it itself, for example with GetFolderFromID.
  /// </summary>
  [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOStoreEvents_OnFolderCreatedEventHandler")]
  public delegate void IRDOStoreEvents_OnFolderCreatedEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string EntryID);


  /// <summary>
  /// This has the same signature as the created and moved handlers, but type equivalence keys on
  /// the name string. The three delegates therefore stay distinct types and cannot be swapped for
  /// one another.
  /// </summary>
  [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOStoreEvents_OnFolderDeletedEventHandler")]
  public delegate void IRDOStoreEvents_OnFolderDeletedEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string EntryID);


  /// <summary>
  /// Only the entry ID string is passed, so any other details a handler needs must be read from the
  /// folder after looking it up.
  /// </summary>
  [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOStoreEvents_OnFolderMovedEventHandler")]
  public delegate void IRDOStoreEvents_OnFolderMovedEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string EntryID);

  /// <summary>
  /// Name is the only member here with a setter, and it takes a BSTR. GetDefaultFolder chooses a
  /// folder by an rdoDefaultFolders value, while GetFolderFromID takes an entry ID and an optional
  /// flags VARIANT.
  /// </summary>
  [ComImport]
  [Guid("1EDC0526-2A75-4DBC-B532-B3402B699B1B")]
  [TypeIdentifier]
  public interface IRDOStore : _MAPIProp
  {
  /// DISPID: 101
    [DispId(101)]
    TxStoreKind StoreKind { [DispId(101)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
  /// DISPID: 104
    [DispId(104)]
    RDOFolder IPMRootFolder { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(104)] get; }
  /// DISPID: 105
    [DispId(105)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Interface)]
    RDOFolder GetDefaultFolder([In] rdoDefaultFolders FolderType);
  /// DISPID: 107
    [DispId(107)]
    RDOFolder SearchRootFolder { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(107)] get; }
  /// DISPID: 8
    [DispId(8)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.Interface)]
    RDOFolder GetFolderFromID([In] [MarshalAs(UnmanagedType.BStr)] string EntryID, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Flags);
  /// DISPID: 9
    [DispId(9)]
    string EntryID { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(9)] get; }
  /// DISPID: 10
    [DispId(10)]
    string Name { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(10)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(10)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
  }

  /// <summary>
  /// The handler receives no details of the change, so it must re-read the collection to learn what
  /// differs.
  /// </summary>
  [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOStoresEvents_CollectionModifiedEventHandler")]
  public delegate void IRDOStoresEvents_CollectionModifiedEventHandler();

  /// <summary>
  /// The added store arrives as a COM interface pointer, so the handler can use it directly.
  /// </summary>
  [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOStoresEvents_StoreAddEventHandler")]
  public delegate void IRDOStoresEvents_StoreAddEventHandler([MarshalAs(UnmanagedType.Interface)] [In] RDOStore Store);

  /// <summary>
  /// Unlike the add handler, this gets only an instance key string and no RDOStore, so handlers
  /// must match the removed store by that key.
  /// </summary>
  [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.IRDOStoresEvents_StoreRemoveEventHandler")]
  public delegate void IRDOStoresEvents_StoreRemoveEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string InstanceKey);

}
