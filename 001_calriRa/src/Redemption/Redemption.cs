/*
 * Declares COM interop enums for store and folder kinds, plus a dispatch-only picture interface.
 * TypeIdentifier makes each type equivalent to any type with the same scope and name, so values
 * can pass between assemblies.
 */
namespace Redemption
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [Guid("AA3C3922-10BE-4DF1-B005-AA57468B63BB"), TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.TxStoreKind")]
    public enum TxStoreKind
    {
        /// <summary>
        /// Values are implicit from 0 in order, so skUnknown is 0 and skEAS is 9; reordering
        /// changes the numbers COM receives.
        /// </summary>
        skUnknown,
        skPstAnsi,
        skPstUnicode,
        skPrimaryExchangeMailbox,
        skDelegateExchangeMailbox,
        skPublicFolders,
        skBCM,
        skIMAP4,
        skHotmail,
        skEAS
    }

    [Guid("37B68245-A15D-49F3-93FA-CEE03DA51BEE"), TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoFolderKind")]
    public enum rdoFolderKind
    {
        fkRoot,
        fkGeneric,
        fkSearch
    }
}

namespace stdole
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Handle is read through IDispatch with DispId 0, which is also the default member.
    /// </summary>
    [ComImport, DefaultMember("Handle"), Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier]
    public interface IPictureDisp
    {
        [DispId(0)]
        int Handle { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] get; }
    }
}
