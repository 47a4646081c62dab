using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtevik.BMx.Data;
using Ixtevik.BMx.Data.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli
{
    /// <summary>
    /// Provides access to the contents included in BMx-format content list.
    /// </summary>
    public sealed class BMxContentInfo
    {
        /// <summary>
        /// Item object identifier.
        /// </summary>
        private string m_bmx_object_id;

        /// <summary>
        /// Identifier of the container to which the parent item belongs.
        /// </summary>
        private string m_bmx_parent_id;

        /// <summary>
        /// Identifier of the item that is the inherited source.
        /// </summary>
        private string m_bmx_ref_id;

        /// <summary>
        /// Item type string.
        /// </summary>
        private string m_upnp_class;

        /// <summary>
        /// List object of genre string array.
        /// </summary>
        private List<string> m_upnp_genres;

        /// <summary>
        /// Channel name string.
        /// </summary>
        private string m_upnp_channel_name;

        /// <summary>
        /// Relative string of "Upnp.ChannelName" values that can change dynamically with a tuner.
        /// </summary>
        private string m_upnp_channel_nr;

        /// <summary>
        /// Scheduled start time.
        /// </summary>
        private Nullable<DateTime> m_upnp_scheduled_start_time;

        /// <summary>
        /// Scheduled end time.
        /// </summary>
        private Nullable<DateTime> m_upnp_scheduled_end_time;

        /// <summary>
        /// String of content-rating information.
        /// </summary>
        private string m_upnp_rating;

        /// <summary>
        /// Reference to the URI of the icon file representing the item.
        /// </summary>
        private Uri m_upnp_icon;

        /// <summary>
        /// Media resource resolution string.
        /// </summary>
        private string m_upnp_icon_at_arib_resolution;

        /// <summary>
        /// Item name.
        /// </summary>
        private string m_dc_title;

        /// <summary>
        /// Item release time.
        /// </summary>
        private Nullable<DateTime> m_dc_date;

        /// <summary>
        /// Item description string.
        /// </summary>
        private string m_dc_description;

        /// <summary>
        /// Extra description text; ToCdsContainer does not copy it to the container.
        /// </summary>
        private string m_dc_extra;

        /// <summary>
        /// The type of title string.
        /// </summary>
        private AribObjectType m_arib_object_type;

        /// <summary>
        /// List object of detail text string array.
        /// </summary>
        private List<KeyValuePair<string, string>> m_arib_long_descriptions;

        /// <summary>
        /// List object of character-code data of the video component array.
        /// </summary>
        private List<byte> m_arib_video_component_type;

        /// <summary>
        /// List object of character-code data of the audio component array.
        /// </summary>
        private List<AribAudioComponentType> m_arib_audio_component_type;

        /// <summary>
        /// Copy Control Information.
        /// </summary>
        private CopyControlInfo m_arib_copy_control_info;

        /// <summary>
        /// Whether program content exists.
        /// </summary>
        private Nullable<bool> m_arib_data_program_info;

        /// <summary>
        /// Setting whether the state of the program content at the current time has announced that.
        /// </summary>
        private Nullable<bool> m_arib_data_program_info_at_sync;

        /// <summary>
        /// Whether multi-view TV service coordinating event.
        /// </summary>
        private Nullable<bool> m_arib_multi_view_info;

        /// <summary>
        /// Information on caption content false: No true: Available
        /// </summary>
        private List<bool> m_arib_caption_info;

        /// <summary>
        /// The event of the multi-codec contents bestowal true: Multi-codec content exists. Multi-codec content false does not exist
        /// </summary>
        private Nullable<bool> m_arib_multi_e_s_info;

        /// <summary>
        /// Whether protected programs false: Not protected program true: Protected program
        /// </summary>
        private Nullable<bool> m_arib_ca_program_info;

        /// <summary>
        /// Enter the charging information.
        /// </summary>
        private string m_arib_ca_program_info_at_price;

        /// <summary>
        /// Available machines which can be viewed or recordable (view restrictions, recording prohibited).
        /// </summary>
        private Nullable<bool> m_arib_ca_program_info_at_available;

        /// <summary>
        /// Genre code of general television program widely used in ITU-R B17 set.
        /// </summary>
        private string m_air_tuner_genre_code;

        /// <summary>
        /// Broadcast service provider ID on identification signal.
        /// </summary>
        private string m_air_tuner_network_i_d;

        /// <summary>
        /// Transport stream ID.
        /// </summary>
        private string m_air_tuner_transport_stream_i_d;

        /// <summary>
        /// Transport stream name.
        /// </summary>
        private string m_air_tuner_transport_stream_name;

        /// <summary>
        /// Identification of the broadcast service retransmitted using the media stream actually being extracted.
        /// </summary>
        private string m_air_tuner_service_i_d;

        /// <summary>
        /// Broadcasting service type.
        /// </summary>
        private string m_air_tuner_service_type;

        /// <summary>
        /// Enter a maker identification code sender uses to identify themselves in BML payload.
        /// </summary>
        private string m_air_tuner_ts_rmp_maker_i_d;

        /// <summary>
        /// Event ID program corresponding to the present of the BMx content.
        /// </summary>
        private string m_air_tuner_present_event_i_d;

        /// <summary>
        /// Event identifier of the program currently being broadcasted on the same transport stream bm_airTuner:presentEventID.
        /// </summary>
        private string m_air_tuner_following_event_i_d;

        /// <summary>
        /// Text information on whether the program is allowed playback on the media object.
        /// </summary>
        private string m_air_tuner_remote_prohibit;

        /// <summary>
        /// String about the received state of the radio waves signal (signal strength in percent).
        /// </summary>
        private string m_upnp_signal_strength;

        /// <summary>
        /// The value indicating whether radio waves signal is tunable on a physical basis the tuner device.
        /// </summary>
        private Nullable<bool> m_upnp_signal_locked;

        /// <summary>
        /// Whether the value of preset is set in the tuner.
        /// </summary>
        private Nullable<bool> m_upnp_tuned;

        /// <summary>
        /// It is indicates whether or not the content is protected from copying.
        /// </summary>
        private Nullable<bool> m_air_tuner_protection;

        /// <summary>
        /// CAS control identification information below BCAS card_id (or B-CAS card unique identification No..) represent down by five bit.
        /// </summary>
        private string m_air_tuner_copy_count;

        /// <summary>
        /// Label enter the identifier of the content by arbitrary strings.
        /// </summary>
        private string m_air_tuner_label;

        /// <summary>
        /// Reference to the URI of the file of thumbnail representing the item.
        /// </summary>
        private Uri m_air_tuner_thumbnail;

        /// <summary>
        /// Status of recording the content.
        /// </summary>
        private Nullable<bool> m_air_tuner_recording_state;

        /// <summary>
        /// State content stored has been recorded completed or recorded partially.
        /// </summary>
        private string m_air_tuner_recorded_state;

        /// <summary>
        /// The actual size of the media resource (number of bytes).
        /// </summary>
        private string m_air_tuner_recorded_size;

        /// <summary>
        /// Recorded (planned recording) The total size of the media resource (number of bytes).
        /// </summary>
        private string m_air_tuner_recorded_total_size;

        /// <summary>
        /// Recording media resource start exchange from the first offset (time).
        /// </summary>
        private string m_air_tuner_start_offset;

        /// <summary>
        /// Value of the offset recording the media resources to be reproduced (time).
        /// </summary>
        private string m_air_tuner_resume_offset;

        /// <summary>
        /// Set if playback completion flag of the corresponding content.
        /// </summary>
        private string m_air_tuner_viewing_state;

        /// <summary>
        /// Tags related data program program.
        /// </summary>
        private string m_air_tuner_relation_tag;

        /// <summary>
        /// Descriptions URI of the data program program that indicates the linking destination.
        /// </summary>
        private Uri m_air_tuner_relation_siteu_r_i;

        /// <summary>
        /// Items of data program program that indicates the text string of the public information of the program contents if there.
        /// </summary>
        private Uri m_air_tuner_epg;

        /// <summary>
        /// List object of Res elements array.
        /// </summary>
        private List<Res> m_bmx_res;

        /// <summary>
        /// When it becomes true, it represents that its instance is Container.
        /// </summary>
        private bool m_is_container;

        /// <summary>
        /// Copies everything out of the native content info, which is valid only during the
        /// enumeration callback. Every list is created, empty when its native count is zero.
        /// </summary>
        internal unsafe BMxContentInfo(NativeContentInfo* info)
        {
            this.m_bmx_object_id = BMxContentInfo.Text(info->object_id);
            this.m_bmx_parent_id = BMxContentInfo.Text(info->parent_id);
            this.m_bmx_ref_id = BMxContentInfo.Text(info->ref_id);
            this.m_upnp_class = BMxContentInfo.Text(info->upnp_class);
            this.m_upnp_genres = new List<string>();
            for (int i = 0; i < info->genre_count; i++)
            {
                this.m_upnp_genres.Add(BMxContentInfo.Text(info->genres[i]));
            }
            this.m_upnp_channel_name = BMxContentInfo.Text(info->channel_name);
            this.m_upnp_channel_nr = BMxContentInfo.Text(info->channel_nr);
            this.m_upnp_scheduled_start_time = BMxContentInfo.ToDate(info->scheduled_start_time);
            this.m_upnp_scheduled_end_time = BMxContentInfo.ToDate(info->scheduled_end_time);
            this.m_upnp_rating = BMxContentInfo.Text(info->rating);
            this.m_upnp_icon = BMxContentInfo.ToUri(info->icon);
            this.m_upnp_icon_at_arib_resolution = BMxContentInfo.Text(info->icon_arib_resolution);
            this.m_dc_title = BMxContentInfo.Text(info->title);
            this.m_dc_date = BMxContentInfo.ToDate(info->date);
            this.m_dc_description = BMxContentInfo.Text(info->description);
            this.m_dc_extra = BMxContentInfo.Text(info->extra);
            this.m_arib_object_type = (AribObjectType)info->arib_object_type;
            this.m_arib_long_descriptions = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < info->long_description_count; i++)
            {
                this.m_arib_long_descriptions.Add(new KeyValuePair<string, string>(BMxContentInfo.Text(info->long_descriptions[2 * i]), BMxContentInfo.Text(info->long_descriptions[2 * i + 1])));
            }
            this.m_arib_video_component_type = new List<byte>();
            for (int i = 0; i < info->video_component_count; i++)
            {
                this.m_arib_video_component_type.Add(info->video_component_types[i]);
            }
            this.m_arib_audio_component_type = new List<AribAudioComponentType>();
            for (int i = 0; i < info->audio_component_count; i++)
            {
                this.m_arib_audio_component_type.Add((AribAudioComponentType)info->audio_component_types[i]);
            }
            this.m_arib_copy_control_info = (CopyControlInfo)info->arib_copy_control_info;
            this.m_arib_data_program_info = BMxContentInfo.ToFlag(info->arib_data_program_info);
            this.m_arib_data_program_info_at_sync = BMxContentInfo.ToFlag(info->arib_data_program_info_at_sync);
            this.m_arib_multi_view_info = BMxContentInfo.ToFlag(info->arib_multi_view_info);
            this.m_arib_caption_info = new List<bool>();
            for (int i = 0; i < info->caption_count; i++)
            {
                this.m_arib_caption_info.Add(info->caption_info[i] != 0);
            }
            this.m_arib_multi_e_s_info = BMxContentInfo.ToFlag(info->arib_multi_es_info);
            this.m_arib_ca_program_info = BMxContentInfo.ToFlag(info->arib_ca_program_info);
            this.m_arib_ca_program_info_at_price = BMxContentInfo.Text(info->ca_program_info_price);
            this.m_arib_ca_program_info_at_available = BMxContentInfo.ToFlag(info->arib_ca_program_info_at_available);
            this.m_air_tuner_genre_code = BMxContentInfo.Text(info->genre_code);
            this.m_air_tuner_network_i_d = BMxContentInfo.Text(info->network_id);
            this.m_air_tuner_transport_stream_i_d = BMxContentInfo.Text(info->transport_stream_id);
            this.m_air_tuner_transport_stream_name = BMxContentInfo.Text(info->transport_stream_name);
            this.m_air_tuner_service_i_d = BMxContentInfo.Text(info->service_id);
            this.m_air_tuner_service_type = BMxContentInfo.Text(info->service_type);
            this.m_air_tuner_ts_rmp_maker_i_d = BMxContentInfo.Text(info->ts_rmp_maker_id);
            this.m_air_tuner_present_event_i_d = BMxContentInfo.Text(info->present_event_id);
            this.m_air_tuner_following_event_i_d = BMxContentInfo.Text(info->following_event_id);
            this.m_air_tuner_remote_prohibit = BMxContentInfo.Text(info->remote_prohibit);
            this.m_upnp_signal_strength = BMxContentInfo.Text(info->signal_strength);
            this.m_upnp_signal_locked = BMxContentInfo.ToFlag(info->upnp_signal_locked);
            this.m_upnp_tuned = BMxContentInfo.ToFlag(info->upnp_tuned);
            this.m_air_tuner_protection = BMxContentInfo.ToFlag(info->air_tuner_protection);
            this.m_air_tuner_copy_count = BMxContentInfo.Text(info->copy_count);
            this.m_air_tuner_label = BMxContentInfo.Text(info->label);
            this.m_air_tuner_thumbnail = BMxContentInfo.ToUri(info->thumbnail);
            this.m_air_tuner_recording_state = BMxContentInfo.ToFlag(info->air_tuner_recording_state);
            this.m_air_tuner_recorded_state = BMxContentInfo.Text(info->recorded_state);
            this.m_air_tuner_recorded_size = BMxContentInfo.Text(info->recorded_size);
            this.m_air_tuner_recorded_total_size = BMxContentInfo.Text(info->recorded_total_size);
            this.m_air_tuner_start_offset = BMxContentInfo.Text(info->start_offset);
            this.m_air_tuner_resume_offset = BMxContentInfo.Text(info->resume_offset);
            this.m_air_tuner_viewing_state = BMxContentInfo.Text(info->viewing_state);
            this.m_air_tuner_relation_tag = BMxContentInfo.Text(info->relation_tag);
            this.m_air_tuner_relation_siteu_r_i = BMxContentInfo.ToUri(info->relation_site_uri);
            this.m_air_tuner_epg = BMxContentInfo.ToUri(info->epg);
            this.m_bmx_res = new List<Res>();
            for (int i = 0; i < info->res_count; i++)
            {
                dmx_res_t* res = info->res + i;
                this.m_bmx_res.Add(new Res
                {
                    Uri = BMxContentInfo.ToUri(res->uri),
                    ProtocolInfo = BMxContentInfo.Text(res->protocol_info),
                    Size = res->size,
                    Duration = BMxContentInfo.Text(res->duration),
                    SeekAvailability = this.ToSeekAvailability(res->seek_availability),
                });
            }
            this.m_is_container = info->is_container != 0;
        }

        private static unsafe string Text(sbyte* text)
        {
            return NativeString.ToManagedString(text, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// An ISO 8601 text; null stays null.
        /// </summary>
        private static unsafe Nullable<DateTime> ToDate(sbyte* text)
        {
            string value = BMxContentInfo.Text(text);
            if (value == null)
            {
                return null;
            }
            return DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
        }

        private static unsafe Uri ToUri(sbyte* text)
        {
            string value = BMxContentInfo.Text(text);
            return value == null ? null : new Uri(value, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// A native flag: -1 unknown (null), 0 false, any other value true.
        /// </summary>
        private static Nullable<bool> ToFlag(int flag)
        {
            if (flag == -1)
            {
                return null;
            }
            return flag != 0;
        }

        /// <summary>
        /// Generates and obtains a CdsContainer object based on the object value of this class.
        /// </summary>
        public CdsContainer ToCdsContainer()
        {
            // Every field is copied into a new container on each call, so a change made to the
            // result afterwards is not seen by this object and the next call builds a fresh one.
            CdsContainer container = new CdsContainer();
            container.At_objectId = this.m_bmx_object_id;
            container.At_parentId = this.m_bmx_parent_id;
            container.At_refID = this.m_bmx_ref_id;
            container.Upnp_class = this.m_upnp_class;
            // The genre list is wrapped, not copied: the ReadOnlyCollection is a view over this
            // object's List, so later changes through Upnp_genresList show through the container's
            // Upnp_genre.
            // ReadOnlyCollection throws ArgumentNullException on a null list, so m_upnp_genres
            // must be set before this method runs; the same holds for every list wrapped below.
            container.Upnp_genre = new ReadOnlyCollection<string>(this.m_upnp_genres);
            container.Upnp_channelName = this.m_upnp_channel_name;
            container.Upnp_channelNr = this.m_upnp_channel_nr;
            // Nullable values are copied as values, so a missing time stays null in the container
            // instead of becoming DateTime.MinValue.
            container.Upnp_scheduledStartTime = this.m_upnp_scheduled_start_time;
            container.Upnp_scheduledEndTime = this.m_upnp_scheduled_end_time;
            container.Upnp_rating = this.m_upnp_rating;
            container.Upnp_icon = this.m_upnp_icon;
            container.Upnp_icon_at_arib_resolution = this.m_upnp_icon_at_arib_resolution;
            container.Dc_title = this.m_dc_title;
            container.Dc_date = this.m_dc_date;
            container.Dc_description = this.m_dc_description;
            container.Arib_objectType = this.m_arib_object_type;
            // Long descriptions keep their key and value pairs and their order; the pairs are
            // copied by value but the list behind them is shared.
            container.Arib_longDescription = new ReadOnlyCollection<KeyValuePair<string, string>>(this.m_arib_long_descriptions);
            // Video component bytes are handed over as they are, with no decoding here.
            container.Arib_videoComponentType = new ReadOnlyCollection<byte>(this.m_arib_video_component_type);
            container.Arib_audioComponentType = new ReadOnlyCollection<AribAudioComponentType>(this.m_arib_audio_component_type);
            // The container stores copy control info only as text, so this relies on
            // CopyControlInfo.ToString for its format; if CopyControlInfo is a reference type, a
            // null field throws NullReferenceException here.
            container.Arib_copyControlInfo = this.m_arib_copy_control_info.ToString();
            container.Arib_dataProgramInfo = this.m_arib_data_program_info;
            container.Arib_dataProgramInfoAtSync = this.m_arib_data_program_info_at_sync;
            container.Arib_multiViewInfo = this.m_arib_multi_view_info;
            // Caption entries are one flag per entry, true meaning captions are available; an
            // empty list yields an empty collection, not null.
            container.Arib_captionInfo = new ReadOnlyCollection<bool>(this.m_arib_caption_info);
            container.Arib_multiESInfo = this.m_arib_multi_e_s_info;
            container.Arib_caProgramInfo = this.m_arib_ca_program_info;
            // Price is passed as the raw string; null stays null.
            container.Arib_caProgramInfoAtPrice = this.m_arib_ca_program_info_at_price;
            container.Arib_caProgramInfoAtAvailable = this.m_arib_ca_program_info_at_available;
            container.AirTuner_genreCode = this.m_air_tuner_genre_code;
            container.AirTuner_networkID = this.m_air_tuner_network_i_d;
            container.AirTuner_transportStreamID = this.m_air_tuner_transport_stream_i_d;
            container.AirTuner_transportStreamName = this.m_air_tuner_transport_stream_name;
            container.AirTuner_serviceID = this.m_air_tuner_service_i_d;
            container.AirTuner_serviceType = this.m_air_tuner_service_type;
            container.AirTuner_tsRmpMakerID = this.m_air_tuner_ts_rmp_maker_i_d;
            container.AirTuner_presentEventID = this.m_air_tuner_present_event_i_d;
            container.AirTuner_followingEventID = this.m_air_tuner_following_event_i_d;
            container.AirTuner_remoteProhibit = this.m_air_tuner_remote_prohibit;
            // Signal strength stays a string, so a percentage such as "85" is not parsed or
            // range-checked here.
            container.Upnp_signalStrength = this.m_upnp_signal_strength;
            container.Upnp_signalLocked = this.m_upnp_signal_locked;
            container.Upnp_tuned = this.m_upnp_tuned;
            container.AirTuner_protection = this.m_air_tuner_protection;
            // Copy count is passed through as text, with no check of its form.
            container.AirTuner_copyCount = this.m_air_tuner_copy_count;
            container.AirTuner_label = this.m_air_tuner_label;
            container.AirTuner_thumbnailURI = this.m_air_tuner_thumbnail;
            container.AirTuner_recordingState = this.m_air_tuner_recording_state;
            container.AirTuner_recordedState = this.m_air_tuner_recorded_state;
            // Sizes stay strings, so byte counts above int.MaxValue, such as "3000000000", pass
            // through without overflow.
            container.AirTuner_recordedSize = this.m_air_tuner_recorded_size;
            container.AirTuner_recordedTotalSize = this.m_air_tuner_recorded_total_size;
            // Offsets are copied as text; no time format is checked here.
            container.AirTuner_startOffset = this.m_air_tuner_start_offset;
            container.AirTuner_resumeOffset = this.m_air_tuner_resume_offset;
            container.AirTuner_viewingState = this.m_air_tuner_viewing_state;
            container.AirTuner_relationTag = this.m_air_tuner_relation_tag;
            // The relation site URI is passed as the same Uri object, while the EPG below becomes
            // text.
            container.AirTuner_relationSiteURI = this.m_air_tuner_relation_siteu_r_i;
            // The container takes the EPG as a string; a null Uri becomes string.Empty rather than
            // null, so readers of the container cannot tell a missing EPG from an empty one.
            container.AirTuner_epg = this.m_air_tuner_epg == null ? string.Empty : this.m_air_tuner_epg.ToString();
            // The resource list is shared through a read-only view like the other lists.
            container.Res = new ReadOnlyCollection<Res>(this.m_bmx_res);
            // Album and album-art URIs are not part of this content, so they are set to empty
            // collections, not null, and readers of the container can enumerate them without a
            // null check.
            container.Upnp_album = new ReadOnlyCollection<string>(new List<string>());
            container.Upnp_albumArtUri = new ReadOnlyCollection<Uri>(new List<Uri>());

            // IsContainer is not copied; the caller decides when this conversion makes sense.
            return container;
        }

        /// <summary>
        /// Maps the native seek-availability enum to the managed one.
        /// </summary>
        internal SeekAvailability ToSeekAvailability(dmx_seek_bytes_available_type availability)
        {
            // Only the range and online values have a managed match.
            switch (availability)
            {
                case dmx_seek_bytes_available_type.kSeekBytesAvailableByRange:
                    return SeekAvailability.ByteBased;
                case dmx_seek_bytes_available_type.kSeekBytesAvailableOnline:
                    return SeekAvailability.Online;
            }

            // Any other native value, including ones added later, is treated as not seekable, not
            // as an error.
            return SeekAvailability.NotAvailable;
        }

        /// <summary>
        /// String that identify a particular content item.
        /// </summary>
        public string At_objectId
        {
            get { return this.m_bmx_object_id; }
        }

        /// <summary>
        /// Identifier of the container to which the parent item belongs.
        /// </summary>
        public string At_parentId
        {
            get { return this.m_bmx_parent_id; }
        }

        /// <summary>
        /// Identifier of the item that is the inherited source.
        /// </summary>
        public string At_refId
        {
            get { return this.m_bmx_ref_id; }
        }

        /// <summary>
        /// Item type string.
        /// </summary>
        public string Upnp_class
        {
            get { return this.m_upnp_class; }
        }

        /// <summary>
        /// List object of genre string array.
        /// </summary>
        public List<string> Upnp_genresList
        {
            // This returns the live list, not a copy; changes through it also change the genres of
            // containers already built by ToCdsContainer.
            get { return this.m_upnp_genres; }
        }

        /// <summary>
        /// Channel name string.
        /// </summary>
        public string Upnp_channelName
        {
            get { return this.m_upnp_channel_name; }
        }

        /// <summary>
        /// Relative string of "Upnp.ChannelName" values that can change dynamically with a tuner.
        /// </summary>
        public string Upnp_channelNr
        {
            get { return this.m_upnp_channel_nr; }
        }

        /// <summary>
        /// Scheduled start time.
        /// </summary>
        public Nullable<DateTime> Upnp_scheduledStartTime
        {
            get { return this.m_upnp_scheduled_start_time; }
        }

        /// <summary>
        /// Scheduled end time.
        /// </summary>
        public Nullable<DateTime> Upnp_scheduledEndTime
        {
            get { return this.m_upnp_scheduled_end_time; }
        }

        /// <summary>
        /// String of content-rating information.
        /// </summary>
        public string Upnp_rating
        {
            get { return this.m_upnp_rating; }
        }

        /// <summary>
        /// Reference to the URI of the icon file representing the item.
        /// </summary>
        public Uri Upnp_icon
        {
            get { return this.m_upnp_icon; }
        }

        /// <summary>
        /// Media resource resolution string.
        /// </summary>
        public string Upnp_icon_at_arib_resolution
        {
            get { return this.m_upnp_icon_at_arib_resolution; }
        }

        /// <summary>
        /// Item name.
        /// </summary>
        public string Dc_title
        {
            get { return this.m_dc_title; }
        }

        /// <summary>
        /// Item release time.
        /// </summary>
        public Nullable<DateTime> Dc_date
        {
            get { return this.m_dc_date; }
        }

        /// <summary>
        /// Item description string.
        /// </summary>
        public string Dc_description
        {
            get { return this.m_dc_description; }
        }

        /// <summary>
        /// The type of title string.
        /// </summary>
        public AribObjectType Arib_objectType
        {
            get { return this.m_arib_object_type; }
        }

        /// <summary>
        /// List object of detail text string array.
        /// </summary>
        public List<KeyValuePair<string, string>> Arib_longDescriptionsList
        {
            // Same live list that ToCdsContainer wraps; changes made through it show in containers
            // already built.
            get { return this.m_arib_long_descriptions; }
        }

        /// <summary>
        /// List object of character-code data of the video component array.
        /// </summary>
        public List<byte> Arib_videoComponentTypeList
        {
            get { return this.m_arib_video_component_type; }
        }

        /// <summary>
        /// List object of character-code data of the audio component array.
        /// </summary>
        public List<AribAudioComponentType> Arib_audioComponentTypeList
        {
            get { return this.m_arib_audio_component_type; }
        }

        /// <summary>
        /// Copy Control Information.
        /// </summary>
        public CopyControlInfo Arib_copyControlInfo
        {
            // Returns the stored value; the container gets only its text form.
            get { return this.m_arib_copy_control_info; }
        }

        /// <summary>
        /// Whether program content exists.
        /// </summary>
        public Nullable<bool> Arib_dataProgramInfo
        {
            get { return this.m_arib_data_program_info; }
        }

        /// <summary>
        /// Setting whether the state of the program content at the current time has announced that.
        /// </summary>
        public Nullable<bool> Arib_dataProgramInfo_at_sync
        {
            get { return this.m_arib_data_program_info_at_sync; }
        }

        /// <summary>
        /// Whether multi-view TV service coordinating event.
        /// </summary>
        public Nullable<bool> Arib_multiViewInfo
        {
            get { return this.m_arib_multi_view_info; }
        }

        /// <summary>
        /// Information on caption content false: No true: Available
        /// </summary>
        public List<bool> Arib_captionInfoList
        {
            // The live caption list; one flag per entry.
            get { return this.m_arib_caption_info; }
        }

        /// <summary>
        /// The event of the multi-codec contents bestowal true: Multi-codec content exists. Multi-codec content false does not exist
        /// </summary>
        public Nullable<bool> Arib_multiESInfo
        {
            get { return this.m_arib_multi_e_s_info; }
        }

        /// <summary>
        /// Whether protected programs false: Not protected program true: Protected program
        /// </summary>
        public Nullable<bool> Arib_caProgramInfo
        {
            get { return this.m_arib_ca_program_info; }
        }

        /// <summary>
        /// Enter the charging information.
        /// </summary>
        public string Arib_caProgramInfo_at_price
        {
            get { return this.m_arib_ca_program_info_at_price; }
        }

        /// <summary>
        /// Available machines which can be viewed or recordable (view restrictions, recording prohibited).
        /// </summary>
        public Nullable<bool> Arib_caProgramInfo_at_available
        {
            get { return this.m_arib_ca_program_info_at_available; }
        }

        /// <summary>
        /// Genre code of general television program widely used in ITU-R B17 set.
        /// </summary>
        public string AirTuner_genreCode
        {
            get { return this.m_air_tuner_genre_code; }
        }

        /// <summary>
        /// Broadcast service provider ID on identification signal.
        /// </summary>
        public string AirTuner_networkID
        {
            get { return this.m_air_tuner_network_i_d; }
        }

        /// <summary>
        /// Transport stream ID.
        /// </summary>
        public string AirTuner_transportStreamID
        {
            get { return this.m_air_tuner_transport_stream_i_d; }
        }

        /// <summary>
        /// Transport stream name.
        /// </summary>
        public string AirTuner_transportStreamName
        {
            get { return this.m_air_tuner_transport_stream_name; }
        }

        /// <summary>
        /// Identification of the broadcast service retransmitted using the media stream actually being extracted.
        /// </summary>
        public string AirTuner_serviceID
        {
            get { return this.m_air_tuner_service_i_d; }
        }

        /// <summary>
        /// Broadcasting service type.
        /// </summary>
        public string AirTuner_serviceType
        {
            get { return this.m_air_tuner_service_type; }
        }

        /// <summary>
        /// Enter a maker identification code sender uses to identify themselves in BML payload.
        /// </summary>
        public string AirTuner_tsRmpMakerID
        {
            get { return this.m_air_tuner_ts_rmp_maker_i_d; }
        }

        /// <summary>
        /// Event ID program corresponding to the present of the BMx content.
        /// </summary>
        public string AirTuner_presentEventID
        {
            get { return this.m_air_tuner_present_event_i_d; }
        }

        /// <summary>
        /// Event identifier of the program currently being broadcasted on the same transport stream bm_airTuner:presentEventID.
        /// </summary>
        public string AirTuner_followingEventID
        {
            get { return this.m_air_tuner_following_event_i_d; }
        }

        /// <summary>
        /// Text information on whether the program is allowed playback on the media object.
        /// </summary>
        public string AirTuner_remoteProhibit
        {
            get { return this.m_air_tuner_remote_prohibit; }
        }

        /// <summary>
        /// String about the received state of the radio waves signal (signal strength in percent).
        /// </summary>
        public string Upnp_signalStrength
        {
            // Kept as a string; callers parse it if they need a number.
            get { return this.m_upnp_signal_strength; }
        }

        /// <summary>
        /// The value indicating whether radio waves signal is tunable on a physical basis the tuner device.
        /// </summary>
        public Nullable<bool> Upnp_signalLocked
        {
            get { return this.m_upnp_signal_locked; }
        }

        /// <summary>
        /// Whether the value of preset is set in the tuner.
        /// </summary>
        public Nullable<bool> Upnp_tuned
        {
            get { return this.m_upnp_tuned; }
        }

        /// <summary>
        /// It is indicates whether or not the content is protected from copying.
        /// </summary>
        public Nullable<bool> AirTuner_protection
        {
            get { return this.m_air_tuner_protection; }
        }

        /// <summary>
        /// CAS control identification information below BCAS card_id (or B-CAS card unique identification No..) represent down by five bit.
        /// </summary>
        public string AirTuner_copyCount
        {
            get { return this.m_air_tuner_copy_count; }
        }

        /// <summary>
        /// Label enter the identifier of the content by arbitrary strings.
        /// </summary>
        public string AirTuner_label
        {
            get { return this.m_air_tuner_label; }
        }

        /// <summary>
        /// Reference to the URI of the file of thumbnail representing the item.
        /// </summary>
        public Uri AirTuner_thumbnail
        {
            get { return this.m_air_tuner_thumbnail; }
        }

        /// <summary>
        /// Status of recording the content.
        /// </summary>
        public Nullable<bool> AirTuner_recordingState
        {
            get { return this.m_air_tuner_recording_state; }
        }

        /// <summary>
        /// State content stored has been recorded completed or recorded partially.
        /// </summary>
        public string AirTuner_recordedState
        {
            get { return this.m_air_tuner_recorded_state; }
        }

        /// <summary>
        /// The actual size of the media resource (number of bytes).
        /// </summary>
        public string AirTuner_recordedSize
        {
            // A string, so large byte counts are not cut short; parse it as a long or wider type.
            get { return this.m_air_tuner_recorded_size; }
        }

        /// <summary>
        /// Recorded (planned recording) The total size of the media resource (number of bytes).
        /// </summary>
        public string AirTuner_recordedTotalSize
        {
            get { return this.m_air_tuner_recorded_total_size; }
        }

        /// <summary>
        /// Recording media resource start exchange from the first offset (time).
        /// </summary>
        public string AirTuner_startOffset
        {
            get { return this.m_air_tuner_start_offset; }
        }

        /// <summary>
        /// Value of the offset recording the media resources to be reproduced (time).
        /// </summary>
        public string AirTuner_resumeOffset
        {
            get { return this.m_air_tuner_resume_offset; }
        }

        /// <summary>
        /// Set if playback completion flag of the corresponding content.
        /// </summary>
        public string AirTuner_viewingState
        {
            get { return this.m_air_tuner_viewing_state; }
        }

        /// <summary>
        /// Tags related data program program.
        /// </summary>
        public string AirTuner_relationTag
        {
            get { return this.m_air_tuner_relation_tag; }
        }

        /// <summary>
        /// Descriptions URI of the data program program that indicates the linking destination.
        /// </summary>
        public Uri AirTuner_relationSiteURI
        {
            get { return this.m_air_tuner_relation_siteu_r_i; }
        }

        /// <summary>
        /// Items of data program program that indicates the text string of the public information of the program contents if there.
        /// </summary>
        public Uri AirTuner_epg
        {
            // May be null, while the container's Arib EPG field never is.
            get { return this.m_air_tuner_epg; }
        }

        /// <summary>
        /// List object of Res elements array.
        /// </summary>
        public List<Res> ResList
        {
            // The live Res list shared with containers built from this object.
            get { return this.m_bmx_res; }
        }

        /// <summary>
        /// When it becomes true, it represents that its instance is Container.
        /// </summary>
        public bool IsContainer
        {
            get { return this.m_is_container; }
        }
    }
}
