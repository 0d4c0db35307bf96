/*
 * Declares the program's shared enumerations for media formats, card types, UI element kinds,
 * mediator messages, user roles and error codes. Most number their members from zero in declared
 * order. ErrorCodes, OperatingSystems, UserTypes and VideoFormat.Unkown set explicit values, which
 * fix the integer wherever it is stored or compared.
 */
namespace Wellevia.Shared.Enums
{
        public enum AudioFileTypes
        {
            mp3,
            aac,
            aif,
            avi,
            flac,
            m4a,
            wav,
            wma
        }

        public enum AudioPlayerState
        {
            Playing,
            Paused,
            Stopped,
            None
        }

        public enum AudioQualityTypes
        {
            VBR,
            ABR128,
            ABR192,
            ABR256,
            ABR320
        }

        /// <summary>
        /// CreditCardValidation.Validate has a case for each member. A member added without a case
        /// there would get only the Luhn checksum.
        /// </summary>
        public enum CardType
        {
            MasterCard,
            BankCard,
            Visa,
            AmericanExpress,
            Discover,
            DinersClub,
            JCB
        }

        public enum CustomBoxTypes
        {
            BlueSteel,
            HeaderLine
        }

        /// <summary>
        /// No member has the value 1, so casting 1 gives an unnamed value.
        /// </summary>
        public enum ErrorCodes
        {
            None = 0,
            SingleActiveTrialPerMachine = 2,
            TwoAuthorizedDevicesPerMachine = 3,
            DeviceNotAuthorized = 4
        }

        public enum FileExtensions
        {
            flv,
            gif,
            jpg,
            png,
            tmp
        }

        public enum GridViewTypes
        {
            SearchPreview,
            Playlist
        }

        public enum MediatorMessageTypes
        {
            UpgradeComplete,
            PreviewWindowHide,
            SearchSongsSelected,
            PlaylistSelected,
            PlaylistRepeatToggled,
            PlaylistShuffleToggled,
            PlaylistAutosyncToggled,
            PlaylistSongsSelected,
            NextSongButtonEnabled,
            PreviousSongButtonEnabled,
            DoProgramUpdates,
            DownloadFailed
        }

        /// <summary>
        /// Numbering starts at 1, so the default value 0 has no name.
        /// </summary>
        public enum OperatingSystems
        {
            Windows = 1,
            MacOSX = 2
        }

        public enum PlaylistImageType
        {
            Download,
            iTunes,
            Playing,
            Selected,
            Empty,
            Blank
        }

        /// <summary>
        /// Members run from CoverArt = 0 to Rating = 15. Reordering them shifts every value after
        /// the change.
        /// </summary>
        public enum PlaylistSongTableColumns
        {
            CoverArt,
            Title,
            Duration,
            Play,
            Preview,
            iTunes,
            LastSynced,
            Edit,
            Format,
            Kbps,
            Status,
            Artist,
            Album,
            Genre,
            Shift,
            Rating,
        }

        public enum RadWindowTypes
        {
            Alert,
            Confirm
        }

        public enum SortOrder
        {
            Ascending,
            Descending
        }

        /// <summary>
        /// Starts at 1, so default(UserTypes) is not a named role.
        /// </summary>
        public enum UserTypes
        {
            Regular = 1,
            Admin = 2,
            SuperAdmin = 3,
            FreePro = 4
        }

        public enum VideoFormat
        {
			WebM1080,
            WebM720,
            WebM480,
            WebM360,
            HighDefinition4K,
            HighDefinition1080,
            HighDefinition720,
            HighDefinition720_3D,
            Standard360,
            Standard360_3D,
            FlashAacHighQuality,
            FlashAacLowQuality,
            FlashMp3HighQuality,
            FlashMp3LowQuality,
            Mobile,
            /// <summary>
            /// 15 is also the next implicit value, because WebM1080 = 0 through Mobile = 14.
            /// </summary>
            Unkown = 15
        }
		
        public enum VideoType
        {
            Mobile,
            Flash,
            Mp4,
            WebM,
            Unknown
        }
    }
