/*
 * Answers Windows Media Player library queries by reading MediaPlayer.Player's media and playlist
 * collections and copying the results into string arrays or Song objects. Album, artist and
 * playlist lookups each get a player playlist, which ConvertPlayListToSongs turns into Song values
 * through GetItemAsSong. GetImagePath pulls album art out of an MP3's ID3 tags, caches it as a
 * JPEG under the settings root directory, returns its URL path and stores that path in
 * MediaPlayer.AlbumArtURL. Tag parsing runs TagsFromFile, which calls TagFromStream once per
 * frame. GetCoverImage then picks the picture frame, and GetImageFromByteArray decodes it.
 */
using System;
using System.Net.Sockets;
using Chipmunk.Plugins;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Drawing;
using Chipmunk.Plugins.WebServer.WMP;

namespace Chipmunk.Plugins.WebServer.WMP
{
    public static class MediaInformation
    {

        /// <summary>
        /// Retrieve a list of authors from the library.
        /// </summary>
        /// <returns>A list of all authors in the media library.</returns>
        public static String[] GetAuthors()
        {
            Microsoft.MediaPlayer.Interop.IWMPMediaCollection mediaCollection = MediaPlayer.Player.mediaCollection;
            // The COM string collection holds each distinct attribute value once, and the loop
            // copies them into a managed array of the same size; an empty library gives a
            // zero-length array.
            Microsoft.MediaPlayer.Interop.IWMPStringCollection sc = mediaCollection.getAttributeStringCollection("Author", "Audio");
            String[] retValue = new String[sc.count];

            for (int i = 0; i < sc.count; i++)
            {
                retValue[i] = sc.Item(i);
            }

            return retValue;
        }

        /// <summary>
        /// Retrieve a list of albums in the library.
        /// </summary>
        /// <returns>A list of all albums in the media library.</returns>
        public static String[] GetAlbums()
        {
            Microsoft.MediaPlayer.Interop.IWMPMediaCollection mediaCollection = MediaPlayer.Player.mediaCollection;
            Microsoft.MediaPlayer.Interop.IWMPStringCollection sc = mediaCollection.getAttributeStringCollection("Album", "AUDIO");
            String[] retValue = new String[sc.count];

            for (int i = 0; i < sc.count; i++)
            {
                retValue[i] = sc.Item(i);
            }

            return retValue;
        }

        /// <summary>
        /// Retrieve a list of all the playlists available that contain atleast 1 song.
        /// </summary>
        /// <returns>A list of all playlists in the playlist library.</returns>
        public static String[] GetPlaylists()
        {
            // Playlists with no items are skipped, so the result can be shorter than
            // plArray.count.
            Microsoft.MediaPlayer.Interop.IWMPPlaylistArray plArray = MediaPlayer.Player.playlistCollection.getAll();
            ArrayList arList = new ArrayList();
            for (int i = 0; i < plArray.count; i++)
            {
                if (plArray.Item(i).count > 0)
                    arList.Add(plArray.Item(i).name);
            }
            String[] strArr = (String[])arList.ToArray(typeof(String));
            return strArr;
        }

        /// <summary>
        /// Retrieve the artist of an album.
        /// </summary>
        /// <param name="album">The name of the album.</param>
        /// <returns>The artists of the album</returns>
        public static String GetArtistFromAlbum(String album)
        {
            Microsoft.MediaPlayer.Interop.IWMPMediaCollection mediaCollection = MediaPlayer.Player.mediaCollection;
            Microsoft.MediaPlayer.Interop.IWMPPlaylist pl = mediaCollection.getByAlbum(album);
            // The author of the first item in the album stands in for the whole album; an unknown
            // or empty album gives String.Empty.
            if (pl.count > 0)
                return pl[0].getItemInfo("Author");
            return String.Empty;
        }

        /// <summary>
        /// Retrieve the list of albums by a given artist.
        /// </summary>
        /// <param name="artist">The name of the artist.</param>
        /// <returns>A list of the artists albums available in the library.</returns>
        public static String[] GetAlbumsByArtist(String artist)
        {
            ArrayList albums = new ArrayList();
            Song[] songs = GetSongsByArtist(artist);
            // Albums keep the order in which they first appear among the artist's songs.
            // ArrayList.Contains drops repeats, so five songs from two albums give two entries.
            foreach (Song s in songs)
            {
                if (!albums.Contains(s.Album))
                {
                    albums.Add(s.Album);
                }
            }
            return (String[])albums.ToArray(typeof(String));
        }

        /// <summary>
        /// Get a list of songs in a give ablum.
        /// </summary>
        /// <param name="album">The name of the album.</param>
        /// <returns>A list of songs in the album.</returns>
        public static Song[] GetSongsByAlbum(String album)
        {
            Microsoft.MediaPlayer.Interop.IWMPMediaCollection mediaCollection = MediaPlayer.Player.mediaCollection;
            Microsoft.MediaPlayer.Interop.IWMPPlaylist pl = mediaCollection.getByAlbum(album);
            return ConvertPlayListToSongs(pl);
        }

        /// <summary>
        /// Get a list of songs in a given playlist.
        /// </summary>
        /// <param name="playlist">The name of the playlist.</param>
        /// <returns>A list of songs in the playlist.</returns>
        public static Song[] GetSongsByPlaylist(String playlist)
        {
            // When several playlists share the name, only the first match is used.
            Microsoft.MediaPlayer.Interop.IWMPPlaylist pl = MediaPlayer.Player.playlistCollection.getByName(playlist).Item(0);
            return ConvertPlayListToSongs(pl);
        }

        /// <summary>
        /// Get a list of songs by a given artist.
        /// </summary>
        /// <param name="artist">The name of the artist.</param>
        /// <returns>A list of songs by given artist.</returns>
        public static Song[] GetSongsByArtist(String artist)
        {
            Microsoft.MediaPlayer.Interop.IWMPMediaCollection mediaCollection = MediaPlayer.Player.mediaCollection;
            Microsoft.MediaPlayer.Interop.IWMPPlaylist pl = mediaCollection.getByAuthor(artist);
            return ConvertPlayListToSongs(pl);
        }

        private static Song[] ConvertPlayListToSongs(Microsoft.MediaPlayer.Interop.IWMPPlaylist pl)
        {
            // Entries can be null wherever GetItemAsSong caught an exception, so callers may get
            // null elements.
            Song[] songs = new Song[pl.count];
            for (int i = 0; i < pl.count; i++)
            {
                songs[i] = GetItemAsSong(pl[i]);
            }
            return songs;
        }

        /// <summary>
        /// Retrieve a Song object of the currently playing song.
        /// </summary>
        /// <returns>Song object of currently playing song.</returns>
        public static Song CurrentItem()
        {
            // With nothing loaded, a default Song is returned rather than null.
            if (MediaPlayer.Player.currentMedia == null)
                return new Song();
            Microsoft.MediaPlayer.Interop.IWMPMedia media = MediaPlayer.Player.currentMedia;
            Song song = GetItemAsSong(media);
            return song;
        }

        public static Status GetCurrentStatus()
        {
            Song song = CurrentItem();
            Status status = new Status(song);
            return status;
        }

        private static Song GetItemAsSong(Microsoft.MediaPlayer.Interop.IWMPMedia md)
        {
            try
            {
                Song song = new Song();
                // Media with a null or empty name gives a Song left at its default field values
                // instead of failing.
                if (md.name != null && md.name != String.Empty)
                {
                    song.Album = md.getItemInfo("WM/AlbumTitle");
                    song.Authors = md.getItemInfo("Author");
                    song.SourceURL = md.sourceURL;
                    song.Duration = md.durationString;
                    song.Title = md.getItemInfo("Title");
                    song.TrackNumber = md.getItemInfo("WM/TrackNumber");
                }
                return song;
            }
            catch
            {
                // Any COM failure while reading attributes yields null rather than a partially
                // filled Song.
                return null;
            }
        }

        public static String GetImagePath(String sourceURL)
        {
            // Every path out of this method also writes its result to MediaPlayer.AlbumArtURL, so
            // the shared value always matches the last return.
            if ((sourceURL != null) && (sourceURL != String.Empty))
            {
                try
                {
                    // An unknown URL makes the indexer throw, and the catch below turns that into
                    // the empty result.
                    Microsoft.MediaPlayer.Interop.IWMPMedia md = MediaPlayer.Player.getByAttribute("sourceURL", sourceURL)[0];
                    if (md != null)
                    {
                        FileInfo info = new FileInfo(sourceURL);
                        // Only a local file path can pass this check, because the tags are read
                        // straight from disk.
                        if (info.Exists)
                        {
                            String albumTitle = md.getItemInfo("WM/AlbumTitle");
                            // The cache file is named after the album, so all tracks of one album
                            // share one image. For example, "Greatest Hits" gives
                            // AlbumArt_Greatest Hits.jpg.
                            String filename = String.Format("AlbumArt_{0}.jpg", albumTitle);
                            String directory = Path.Combine(Program.Settings.RootDirectory, @"wmp\images");
                            String path = Path.Combine(directory, filename);

                            String fullDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                            // An album title with separators or ".." would move the file out of
                            // the images directory. For example, "a\b" resolves to a parent folder
                            // of ...\wmp\images\AlbumArt_a, which does not match, so no file is
                            // written.
                            if (!String.Equals(Path.GetDirectoryName(Path.GetFullPath(path)), fullDirectory, StringComparison.OrdinalIgnoreCase))
                            {
                                MediaPlayer.AlbumArtURL = String.Empty;
                                return String.Empty;
                            }

                            // Only the URL form is encoded, while the disk path keeps the raw
                            // name. "AlbumArt_Greatest Hits.jpg" becomes
                            // "AlbumArt_Greatest+Hits.jpg" in the returned URL.
                            filename = HttpUtility.UrlEncode(filename);

                            // A cached file is reused without re-reading the tags, so art for an
                            // album is extracted only the first time.
                            if (!File.Exists(path))
                            {
                                Image image = GetCoverImage(sourceURL);
                                // An MP3 without a decodable picture frame leaves no file and
                                // falls through to the empty result.
                                if (image != null)
                                {
                                    if (!Directory.Exists(directory))
                                    {
                                        Directory.CreateDirectory(directory);
                                    }

                                    image.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    MediaPlayer.AlbumArtURL = "/wmp/images/" + filename;
                                    return "/wmp/images/" + filename;
                                }
                            }
                            else
                            {
                                MediaPlayer.AlbumArtURL = "/wmp/images/" + filename;
                                return "/wmp/images/" + filename;
                            }
                        }
                    }
                }
                catch { }
            }
            MediaPlayer.AlbumArtURL = String.Empty;
            return String.Empty;
        }

        private static Image GetCoverImage(string sourceURL)
        {
            try
            {
                Hashtable tagList = TagsFromFile(sourceURL);

                // When no picture frame was collected, the lookup gives null, and the cast to the
                // Tag struct throws. The catch turns that into a null image.
                Tag tagAPIC = (Tag)tagList["APIC\0\0"];
                byte[] buffer = tagAPIC.MData;

                Image picture = GetImageFromByteArray(buffer);

                return picture;
            }
            catch
            {
                return null;
            }
        }

        private static Image GetImageFromByteArray(byte[] buffer)
        {
            byte[] newBuffer = new byte[buffer.Length];
            // The copy starts 12 bytes into the frame data and takes buffer.Length - 13 bytes. The
            // new buffer keeps the full length, so its trailing bytes stay zero.
            Array.Copy(buffer, 12, newBuffer, 0, buffer.Length - 13);

            Image returnValue;
            using (MemoryStream stream = new MemoryStream(newBuffer))
            {
                Image image = Image.FromStream(stream);
                // Image.FromStream needs its stream kept open for the image's lifetime, so a
                // Bitmap copy is made before the stream and the first image are disposed.
                returnValue = new Bitmap(image);
                image.Dispose();
            }

            return returnValue;
        }

        private static Hashtable TagsFromFile(String sourceURL)
        {
            Hashtable returnValue = new Hashtable();

            try
            {
                // Only files ending in MP3, in any case, are parsed; anything else returns an
                // empty table.
                if (File.Exists(sourceURL) && sourceURL.ToUpper().EndsWith("MP3"))
                {
                    using (FileStream streamMPEG = new FileStream(sourceURL, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] head = new byte[16];

                        // Read the stream in the byte array
                        streamMPEG.Read(head, 0, 10);

                        if (head[0] == 'I' && head[1] == 'D' && head[2] == '3') // we have a tagged MP3
                        {
                            Tag tag = TagFromStream(streamMPEG);
                            // An empty Tag (MTag null) marks the end, whether from padding or the
                            // end of the stream. A repeated frame ID makes Hashtable.Add throw,
                            // and the catch keeps the frames gathered so far.
                            while (tag.MTag != null)
                            {
                                returnValue.Add(tag.MTag, tag);
                                tag = TagFromStream(streamMPEG);
                            }
                        }
                    }
                }
            }
            catch { }

            return returnValue;
        }

        private static Tag TagFromStream(Stream streamMPEG)
        {
            Tag tag;
            tag = new Tag();
            byte[] head = new byte[6];

            ASCIIEncoding enc = new ASCIIEncoding();

            try
            {
                streamMPEG.Read(head, 0, 4);
                // head is 6 bytes but only 4 are read, so the ID carries two trailing zero
                // characters, for example "TIT2\0\0". Lookup keys such as "APIC\0\0" must include
                // them.
                tag.MTag = enc.GetString(head); // retrieve tag
                // Both padding and end of stream leave the first byte zero, because a fresh array
                // starts zeroed and a Read at the end of the stream fills nothing.
                if (head[0] == 0) // we have read too much...
                    return new Tag();
                
                streamMPEG.Read(head, 0, 4); // retrieve size
                // The size is read as a big-endian 32-bit number. For example, bytes 0,0,1,2 give
                // 256 + 2 = 258.
                tag.MSize = ((head[0]) * 256 * 256 * 256) + ((head[1]) * 256 * 256) + ((head[2]) * 256) + (head[3]);
                streamMPEG.Read(head, 0, 3); // retrieve flags
                // Only the first two of the three bytes read make up the flags. For example, bytes
                // 1,0 give 256.
                tag.MFlag = (head[0] * 256) + head[1];
                head = new byte[tag.MSize + 2];
                if (tag.MSize > 0)
                {
                    // The flag read takes one byte more and this read one byte fewer, so each
                    // frame moves the stream forward by 10 + MSize bytes in total, keeping the
                    // next read on a frame boundary when every Read fills its request.
                    streamMPEG.Read(head, 0, tag.MSize - 1);
                    tag.MData = head;
                    // Frames whose ID starts with T also keep their bytes as an ASCII string. The
                    // zero bytes left at the end of the buffer stay in that string.
                    if (tag.MTag.Substring(0, 1) == "T") //if text info tag then convert data to ASCII string; field PT1
                    {
                        tag.strData = enc.GetString(head);
                    }
                }
            }
            catch { }

            return tag;
        }

    }

}
