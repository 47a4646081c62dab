/*
 * Copies the ACAS card information from a native record into managed objects. BMxCardInfo reads
 * the usage flag, CA system ID and original maker text, and builds a BMxCardId from the nested
 * card ID block, which holds the card ID text, maker ID and version.
 * CCdsControlWrapper.GetCardInfo fills the record on its stack, so all values are copied here
 * before that method returns.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;


namespace Ixtevik.BMx.Cppcli.AirTuner
{
     #region CBMxAtsCardId
     public sealed class BMxCardId : IDisposable
     {
         private String at_cardId;
         private Int32 at_makerId;
         private Int32 at_version;

         /// <summary>
         /// コンストラクタ
         /// </summary>
         /// <param name="source">カードIDポインタ</param>
         internal unsafe BMxCardId(CardIdNative* source)
         {
             Encoding enc = Encoding.UTF8;
             // The card ID text starts at the block's first byte and takes 256 bytes; the maker ID
             // follows at 256 and the version at 260.
             this.at_cardId = Cppcli.Common.Ptr2Str((SByte*)source, enc);
             this.at_makerId = *(Int32*)((Byte*)source + 256 * sizeof(SByte));
             this.at_version = *(Int32*)((Byte*)source + 256 * sizeof(SByte) + 4);
         }

         /// <summary>
         /// チューナーのカードＩＤ
         /// </summary>
         public String CardID { get { return this.at_cardId; } }
         /// <summary>
         /// チューナー生成メーカーのID
         /// </summary>
         public Int32 MakerID { get { return this.at_makerId; } }
         /// <summary>
         /// チューナーのバージョン
         /// </summary>
         public Int32 Version { get { return this.at_version; } }

         #region IDisposable メンバ
         protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
         {
         }

         public void Dispose()
         {
             Dispose(true);
             GC.SuppressFinalize(this);
         }
         #endregion

     }
     #endregion


     #region BMxAtsCardInfo
     /// <summary>
     /// BMX-SDK APIが返却するカード情報取得時共通クラス
     /// </summary>
     public sealed class BMxCardInfo : IDisposable
     {
         private Boolean at_enable;
         private Int32 at_caSystemID;
         private BMxCardId cardId;
         private String at_originalRmpMakerID;

         /// <summary>
         /// コンストラクタ
         /// </summary>
         /// <param name="at_cardInfo">カード情報取得ポインタ</param>
         internal unsafe BMxCardInfo(CardInfoNative* at_cardInfo)
         {
             // With a null pointer no field is set: At_cardID and the maker text are null, the
             // flag is false and the system ID is 0.
             if (new IntPtr(at_cardInfo) != IntPtr.Zero)
             {
                 // The card ID block starts at 1036, so its maker ID and version sit at 1292 and
                 // 1296, and the original maker text follows right after at 1300.
                 this.cardId = new BMxCardId((CardIdNative*)((Byte*)at_cardInfo + 1036*sizeof(SByte)));
                 // Any nonzero integer counts as enabled.
                 this.at_enable = ((0 == (*(Int32*)((Byte*)at_cardInfo + 1028*sizeof(SByte)))) ? (false) : (true));
                 this.at_caSystemID = *(Int32*)((Byte*)at_cardInfo + 1032*sizeof(SByte));
                 this.at_originalRmpMakerID = Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_cardInfo + 1300 * sizeof(SByte)), Encoding.UTF8);
             }
         }

         /// <summary>
         /// ACASユニット利用状態。
         /// </summary>
         public Boolean At_enable { [return: MarshalAs(UnmanagedType.U1)] get { return this.at_enable; } }
         /// <summary>
         /// ACASシステムID。
         /// </summary>
         public Int32 At_caSystemID { get { return this.at_caSystemID; } }
         /// <summary>
         /// ACAS カードID。
         /// </summary>
         public BMxCardId At_cardID { get { return this.cardId; } }
         /// <summary>
         /// オリジナルメーカーID
         /// </summary>
         public String At_originalRmpMakerID { get { return this.at_originalRmpMakerID; } }

         #region IDisposable メンバ

         /// <summary>
         /// Empty, and the nested BMxCardId is not disposed along with this object.
         /// </summary>
         protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
         {
         }

         public void Dispose()
         {
             Dispose(true);
             GC.SuppressFinalize(this);
         }
         #endregion

     }
     #endregion


}
