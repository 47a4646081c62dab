using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Ixtevik.BMx.Cppcli.AirTuner;
using Ixtevik.BMx.Data;
using Ixtevik.BMx.Data.Player;
using Ixtevik.BMx.Type;
using Ixtevik.BMx.Type.Player;

internal class PlayerTypeConverter
{
	public static void SetCharacterSet(CharacterSet value)
	{
		// The check relies on enum order. Any value from DEFAULT through BMXCPPCLIBMXTVCAPTION
		// inclusive is stored; anything outside throws NotImplementedException and leaves the
		// stored set unchanged.
		if (value >= CharacterSet.DEFAULT && value <= CharacterSet.BMXCPPCLIBMXTVCAPTION)
		{
			PlayerTypeConverter.characterSet = value;
		}
		else
		{
			throw new NotImplementedException("not implemented CharacterSet");
		}
	}

	internal static ContentVerificationErrorCode ToContentVerificationErrorCode(ContentVerificationErrorCodeValue value)
	{
		// Eight codes map by name; any other value, including an undefined one, becomes
		// BMXPLAYERFAIL.
		switch (value)
		{
		case ContentVerificationErrorCodeValue.BMXCPPCLIALGORITHMERROR:
			return ContentVerificationErrorCode.BMXPLAYERALGORITHMERROR;
		case ContentVerificationErrorCodeValue.BMXCPPCLIMACPADDINGERROR:
			return ContentVerificationErrorCode.BMXPLAYERMACPADDINGERROR;
		case ContentVerificationErrorCodeValue.BMXCPPCLIMACPADDINGLENGTHERROR:
			return ContentVerificationErrorCode.BMXPLAYERMACPADDINGLENGTHERROR;
		case ContentVerificationErrorCodeValue.BMXCPPCLICHECKLENGTHERROR:
			return ContentVerificationErrorCode.BMXPLAYERCHECKLENGTHERROR;
		case ContentVerificationErrorCodeValue.BMXCPPCLIQUERYFORMATERROR:
			return ContentVerificationErrorCode.BMXPLAYERQUERYFORMATERROR;
		case ContentVerificationErrorCodeValue.BMXCPPCLIUNKNOWNPRODUCT:
			return ContentVerificationErrorCode.BMXPLAYERUNKNOWNPRODUCT;
		case ContentVerificationErrorCodeValue.BMXCPPCLIDISPERSEERROR:
			return ContentVerificationErrorCode.BMXPLAYERDISPERSEERROR;
		case ContentVerificationErrorCodeValue.BMXCPPCLIVERIFIERSTATUSERROR:
			return ContentVerificationErrorCode.BMXPLAYERVERIFIERSTATUSERROR;
		default:
			return ContentVerificationErrorCode.BMXPLAYERFAIL;
		}
	}

	internal static ServerAccessErrorCode ToServerAccessErrorCode(ServerAccessErrorCodeValue value)
	{
		// Seven tuner codes map by name; everything else becomes BMXPLAYERUNKNOWNERROR.
		switch (value)
		{
		case ServerAccessErrorCodeValue.BMXCPPCLITUNERNOSIGNAL:
			return ServerAccessErrorCode.BMXPLAYERTUNERNOSIGNAL;
		case ServerAccessErrorCodeValue.BMXCPPCLITUNERANTENNALEVELLOW:
			return ServerAccessErrorCode.BMXPLAYERTUNERANTENNALEVELLOW;
		case ServerAccessErrorCodeValue.BMXCPPCLITUNERLOSTSIGNAL:
			return ServerAccessErrorCode.BMXPLAYERTUNERLOSTSIGNAL;
		case ServerAccessErrorCodeValue.BMXCPPCLITUNERSIGNALNONE:
			return ServerAccessErrorCode.BMXPLAYERTUNERSIGNALNONE;
		case ServerAccessErrorCodeValue.BMXCPPCLITUNERBLOCKNOSIGNAL:
			return ServerAccessErrorCode.BMXPLAYERTUNERBLOCKNOSIGNAL;
		case ServerAccessErrorCodeValue.BMXCPPCLITUNERBLOCKNOSERVICE:
			return ServerAccessErrorCode.BMXPLAYERTUNERBLOCKNOSERVICE;
		case ServerAccessErrorCodeValue.BMXCPPCLITUNERRECVSECTIONERROR:
			return ServerAccessErrorCode.BMXPLAYERTUNERRECVSECTIONERROR;
		default:
			return ServerAccessErrorCode.BMXPLAYERUNKNOWNERROR;
		}
	}

	internal static AudioDecodeMode ToAudioDecodeMode(AudioDecodeModeValue value)
	{
		AudioDecodeMode result;
		// Only main and sub survive. Any other value, including the dual mono code that
		// ToAudioDecodeCode produces, comes back as MODE_DEFAULT, so MODE_DEFAULT round-trips
		// through DUAL_MONO back to MODE_DEFAULT.
		switch (value)
		{
		case AudioDecodeModeValue.BMXCPPCLIAUDIODECODEMAIN:
			result = AudioDecodeMode.MODE_MAIN;
			return result;
		case AudioDecodeModeValue.BMXCPPCLIAUDIODECODESUB:
			result = AudioDecodeMode.MODE_SUB;
			return result;
		}
		result = AudioDecodeMode.MODE_DEFAULT;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ToDownmixFlag(DownmixModeValue value)
	{
		switch (value)
		{
		case DownmixModeValue.BMXCPPCLIDOWNMIXMODEON:
			return true;
		case DownmixModeValue.BMXCPPCLIDOWNMIXMODEOFF:
			return false;
		}
		// Unlike the other conversions, a value that is neither on nor off has no fallback and
		// throws with the parameter name downmixMode.
		throw new ArgumentOutOfRangeException("downmixMode");
	}

	internal static DualMonoValue ToDualMonoCode(DualMono value)
	{
		// ToDualMonoCode and FromDualMonoCode are inverses for main, sub and main-sub, and both
		// send anything else to the default member.
		switch (value)
		{
		case DualMono.MAIN:
			return DualMonoValue.BMXCPPCLIAUDIODUALMONOMAIN;
		case DualMono.SUB:
			return DualMonoValue.BMXCPPCLIAUDIODUALMONOSUB;
		case DualMono.MAINSUB:
			return DualMonoValue.BMXCPPCLIAUDIODUALMONOMAINSUB;
		}
		return DualMonoValue.BMXCPPCLIAUDIODUALMONODEFAULT;
	}

	internal static DualMono FromDualMonoCode(DualMonoValue value)
	{
		switch (value)
		{
		case DualMonoValue.BMXCPPCLIAUDIODUALMONOMAIN:
			return DualMono.MAIN;
		case DualMonoValue.BMXCPPCLIAUDIODUALMONOMAINSUB:
			return DualMono.MAINSUB;
		case DualMonoValue.BMXCPPCLIAUDIODUALMONOSUB:
			return DualMono.SUB;
		}
		return DualMono.DEFAULT;
	}

	internal static SamplingRate ToSamplingRate(SamplingRateValue value)
	{
		// Three rates map by name; any other value becomes SamplingRate.DEFAULT.
		switch (value)
		{
		case SamplingRateValue.BMXCPPCLISAMPLINGRATE32KHZ:
			return SamplingRate.RATE_32KHZ;
		case SamplingRateValue.BMXCPPCLISAMPLINGRATE44_1KHZ:
			return SamplingRate.RATE_44_1KHZ;
		case SamplingRateValue.BMXCPPCLISAMPLINGRATE48KHZ:
			return SamplingRate.RATE_48KHZ;
		}
		return SamplingRate.DEFAULT;
	}

	internal static LanguageCode ToLanguageCode(uint value)
	{
		LanguageCode result;
		// The comparisons split the range at 6975598, then at 6648931 or 7565409, before testing
		// exact values: a binary search over ten recognised codes. For example, 7040882 is above
		// 6975598, not above 7565409, not equal to 7565409, and equal to 7040882, giving KOR. A
		// value in a gap, such as 7000000, passes the same tests without matching and ends as
		// UNKNOWN.
		if (value <= 6975598U)
		{
			if (value != 6975598U)
			{
				if (value <= 6648931U)
				{
					if (value == 6648931U)
					{
						result = LanguageCode.ETC;
						return result;
					}
					if (value == 6579573U)
					{
						result = LanguageCode.DEU;
						return result;
					}
					if (value == 6647399U)
					{
						result = LanguageCode.ENG;
						return result;
					}
				}
				else
				{
					if (value == 6713953U)
					{
						result = LanguageCode.FRA;
						return result;
					}
					if (value == 6911073U)
					{
						result = LanguageCode.ITA;
						return result;
					}
				}
			}
			else
			{
				result = LanguageCode.JPN;
				return result;
			}
		}
		else
		{
			if (value <= 7565409U)
			{
				if (value == 7565409U)
				{
					result = LanguageCode.SPA;
					return result;
				}
				if (value == 7040882U)
				{
					result = LanguageCode.KOR;
					return result;
				}
				if (value == 7501171U)
				{
					result = LanguageCode.RUS;
					return result;
				}
			}
			else
			{
				if (value == 8022127U)
				{
					result = LanguageCode.ZHO;
					return result;
				}
			}
		}
		result = LanguageCode.UNKNOWN;
		return result;
	}

	internal static unsafe AudioComponent ToAudioComponent(AudioComponentNative* component)
	{
		AudioComponent result = new AudioComponent();
		byte componentTag;
		// A tag equal to byte.MaxValue is kept as byte.MaxValue; any other tag is read again from
		// the native component and stored.
		if (NativeMethods.GetComponentTag(component) == byte.MaxValue)
		{
			componentTag = byte.MaxValue;
		}
		else
		{
			componentTag = NativeMethods.GetComponentTag(component);
		}
		result.ComponentTag = componentTag;
		// The component type is narrowed to a byte with a cast.
		result.ComponentType = (byte)NativeMethods.GetComponentType(component);
		return result;
	}

	internal static AudioChannel ToAudioChannel(AudioChannelValue value)
	{
		// Four channel layouts map by name; anything else becomes AudioChannel.DEFAULT.
		switch (value)
		{
		case AudioChannelValue.BMXCPPCLICHANNELMONAURAL:
			return AudioChannel.MONAURAL;
		case AudioChannelValue.BMXCPPCLICHANNELSTEREO:
			return AudioChannel.STEREO;
		case AudioChannelValue.BMXCPPCLICHANNELBILINGUAL:
			return AudioChannel.BILINGUAL;
		case AudioChannelValue.BMXCPPCLICHANNELMULTILINGUAL:
			return AudioChannel.MULTILINGUAL;
		}
		return AudioChannel.DEFAULT;
	}

	internal static Severity ToSeverity(SeverityValue value)
	{
		// Warning, error and fatal map by name; anything else becomes Severity.DEFAULT.
		switch (value)
		{
		case SeverityValue.BMXCPPCLIWARNING:
			return Severity.WARNING;
		case SeverityValue.BMXCPPCLIERROR:
			return Severity.ERROR;
		case SeverityValue.BMXCPPCLIFATAL:
			return Severity.FATAL;
		}
		return Severity.DEFAULT;
	}

	internal static MediaFormatValue ToMediaFormatCode(DlnaMediaFormat value)
	{
		MediaFormatValue result;
		// Only AVC_TS_MP_HD_KO_T yields a specific format; AVC_TS_MP_HD_MPEG1_L2_ISO and every
		// other value give the null format.
		if (value == DlnaMediaFormat.AVC_TS_MP_HD_MPEG1_L2_ISO)
		{
			result = MediaFormatValue.BMXCPPCLIMEDIAFORMATNULL;
		}
		else
		{
			if (value == DlnaMediaFormat.AVC_TS_MP_HD_KO_T)
			{
				result = MediaFormatValue.BMXCPPCLIMEDIAFORMATKORTS;
			}
			else
			{
				result = MediaFormatValue.BMXCPPCLIMEDIAFORMATNULL;
			}
		}
		return result;
	}

	internal static SeekAvailabilityValue CombineSeekAvailability(SeekAvailability jump, SeekAvailability masterSlave)
	{
		// Starts at both disabled and treats any value other than DISABLE as enabled, so the two
		// inputs pick one of four combined codes. For example, jump DISABLE with masterSlave
		// enabled gives JUMPDISABLE_MASTER_SLAVE_ENABLE.
		SeekAvailabilityValue result = SeekAvailabilityValue.BMXCPPCLIJUMPDISABLE_MASTER_SLAVE_DISABLE;
		SeekAvailability seekAvailability = jump;
		if (seekAvailability != SeekAvailability.DISABLE)
		{
			if (masterSlave == SeekAvailability.DISABLE)
			{
				result = SeekAvailabilityValue.BMXCPPCLIJUMPENABLE_MASTER_SLAVE_DISABLE;
			}
			else
			{
				result = SeekAvailabilityValue.BMXCPPCLIJUMPENABLE_MASTER_SLAVE_ENABLE;
			}
		}
		else
		{
			if (masterSlave != SeekAvailability.DISABLE)
			{
				result = SeekAvailabilityValue.BMXCPPCLIJUMPDISABLE_MASTER_SLAVE_ENABLE;
			}
		}
		return result;
	}

	internal static VideoRendererValue ToVideoRendererCode(VideoRenderer value)
	{
		VideoRendererValue result;
		// VMR9 and EVR map by name; any other renderer gives the default renderer code.
		if (value == VideoRenderer.VMR9)
		{
			result = VideoRendererValue.BMXCPPCLIRENDERERVMR9;
		}
		else
		{
			if (value == VideoRenderer.EVR)
			{
				result = VideoRendererValue.BMXCPPCLIRENDERREVR;
			}
			else
			{
				result = VideoRendererValue.BMXCPPCLIRENDERERDEFAULT;
			}
		}
		return result;
	}

	internal static IldbControlValue ToIldbControlCode(IldbControl value)
	{
		// Only explicit OFF and ON are passed through; any other value asks for automatic control.
		switch (value)
		{
		case IldbControl.OFF:
			return IldbControlValue.BMXCPPCLIILDBCONTROLOFF;
		case IldbControl.ON:
			return IldbControlValue.BMXCPPCLIILDBCONTROLON;
		}
		return IldbControlValue.BMXCPPCLIILDBCONTROLAUTO;
	}

	internal static AudioDecodeModeValue ToAudioDecodeCode(AudioDecodeMode value)
	{
		AudioDecodeModeValue result;
		// Main and sub map directly; every other mode, MODE_DEFAULT included, becomes DUAL_MONO.
		if (value == AudioDecodeMode.MODE_MAIN)
		{
			result = AudioDecodeModeValue.BMXCPPCLIAUDIODECODEMAIN;
		}
		else
		{
			if (value == AudioDecodeMode.MODE_SUB)
			{
				result = AudioDecodeModeValue.BMXCPPCLIAUDIODECODESUB;
			}
			else
			{
				result = AudioDecodeModeValue.BMXCPPCLIAUDIODECODEDUAL_MONO;
			}
		}
		return result;
	}

	internal static DownmixModeValue ToDownmixCode([MarshalAs(UnmanagedType.U1)] bool value)
	{
		return value ? DownmixModeValue.BMXCPPCLIDOWNMIXMODEON : DownmixModeValue.BMXCPPCLIDOWNMIXMODEOFF;
	}

	internal static VideoWideModeValue ToVideoWideModeCode(VideoWideMode value)
	{
		VideoWideModeValue result;
		// Pillar box and zoom map by name; any other mode becomes automatic.
		if (value == VideoWideMode.PILLAR_BOX)
		{
			result = VideoWideModeValue.BMXCPPCLIVIDEOWIDEMODEPILLARBOX;
		}
		else
		{
			if (value == VideoWideMode.ZOOM)
			{
				result = VideoWideModeValue.BMXCPPCLIVIDEOWIDEMODEZOOM;
			}
			else
			{
				result = VideoWideModeValue.BMXCPPCLIVIDEOWIDEMODEAUTO;
			}
		}
		return result;
	}

	internal static CharacterSetValue ToCharacterSetCode(CharacterSet value)
	{
		CharacterSetValue result;
		// Converts the given argument, not the set stored by SetCharacterSet. BMXCPPCLIETC becomes
		// the Latin UTF-8 set, BMXCPPCLIBMXTVCAPTION becomes the caption set, and DEFAULT or
		// anything else becomes automatic selection.
		if (value == CharacterSet.BMXCPPCLIETC)
		{
			result = CharacterSetValue.BMXCPPCLICARACTERSETLATINUTF8;
		}
		else
		{
			if (value == CharacterSet.BMXCPPCLIBMXTVCAPTION)
			{
				result = CharacterSetValue.BMXCPPCLICARACTERSETBMXTVCAPTION;
			}
			else
			{
				result = CharacterSetValue.BMXCPPCLICARACTERSETAUTO;
			}
		}
		return result;
	}

	internal static AutoDisplayValue ToAutoDisplayCode(BMxAtsAutoDisplayMessageDisplay value)
	{
		AutoDisplayValue result;
		// Erasable and forced display map by name; any other value becomes the mask member.
		if (value == BMxAtsAutoDisplayMessageDisplay.ERASABLE_DISPLAY)
		{
			result = AutoDisplayValue.BMXCPPCLIAUTODISPLAYMESSAGEDISPLAYERASABLE;
		}
		else
		{
			if (value == BMxAtsAutoDisplayMessageDisplay.FORCED_DISPLAY)
			{
				result = AutoDisplayValue.BMXCPPCLIAUTODISPLAYMESSAGEDISPLAYFORCED;
			}
			else
			{
				result = AutoDisplayValue.BMXCPPCLIAUTODISPLAYMESSAGEDISPLAYMASK;
			}
		}
		return result;
	}

	internal static HorizontalPositionValue ToHorizontalPositionCode(BMxAtsAutoDisplayMessageHorizontalPosition value)
	{
		// Left, center and right map by name; anything else becomes the horizontal mask member.
		switch (value)
		{
		case BMxAtsAutoDisplayMessageHorizontalPosition.HORIZONTAL_LEFT:
			return HorizontalPositionValue.BMXCPPCLIAUTODISPLAYMESSAGEHORIZONTALLEFT;
		case BMxAtsAutoDisplayMessageHorizontalPosition.HORIZONTAL_CENTER:
			return HorizontalPositionValue.BMXCPPCLIAUTODISPLAYMESSAGEHORIZONTALCENTER;
		case BMxAtsAutoDisplayMessageHorizontalPosition.HORIZONTAL_RIGHT:
			return HorizontalPositionValue.BMXCPPCLIAUTODISPLAYMESSAGEHORIZONTALRIGHT;
		}
		return HorizontalPositionValue.BMXCPPCLIAUTODISPLAYMESSAGEHORIZONTALMASK;
	}

	internal static VerticalPositionValue ToVerticalPositionCode(BMxAtsAutoDisplayMessageVerticalPosition value)
	{
		// Top, center and bottom map by name; anything else becomes the vertical mask member.
		switch (value)
		{
		case BMxAtsAutoDisplayMessageVerticalPosition.VERTICAL_TOP:
			return VerticalPositionValue.BMXCPPCLIAUTODISPLAYMESSAGEVERTICALTOP;
		case BMxAtsAutoDisplayMessageVerticalPosition.VERTICAL_CENTER:
			return VerticalPositionValue.BMXCPPCLIAUTODISPLAYMESSAGEVERTICALCENTER;
		case BMxAtsAutoDisplayMessageVerticalPosition.VERTICAL_BOTTOM:
			return VerticalPositionValue.BMXCPPCLIAUTODISPLAYMESSAGEVERTICALBOTTOM;
		}
		return VerticalPositionValue.BMXCPPCLIAUTODISPLAYMESSAGEVERTICALMASK;
	}

	/// <summary>
	/// Holds no instance state; every conversion is static.
	/// </summary>
	public PlayerTypeConverter()
	{
	}

	/// <summary>
	/// Starts at DEFAULT and, in this class, is written only by SetCharacterSet.
	/// </summary>
	private static CharacterSet characterSet = CharacterSet.DEFAULT;
}
