/*
 * Declares a broad interface over Sitefinity library content: images, documents and videos, the
 * albums and libraries that hold them, folders, media URLs, thumbnails and background tasks. Many
 * operations are overloaded per concrete content or library type, so a call returns the same
 * static type it was given. Plural query members return IQueryable, so callers can add filters
 * before the query runs. SaveChanges is the one commit member, and the obsolete attribute flags
 * each use with a warning.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using Telerik.Sitefinity.BlobStorage;
using Telerik.Sitefinity.GenericContent.Model;
using Telerik.Sitefinity.Libraries.Model;
using Telerik.Sitefinity.Lifecycle;
using Telerik.Sitefinity.Model;

namespace Zalrivel.Sitefinity.Utils.Files.Interfaces
{
    [System.Obsolete("Use sitefinity manager instead")]
    public interface ILibrariesManagerWrapper
    {
        /// <summary>
        /// Generic, so any ILocatable type can be passed without casting; the constraint rejects
        /// other argument types at build time.
        /// </summary>
        void RecompileAndValidateUrls<TLocatable>(TLocatable content) where TLocatable : Telerik.Sitefinity.GenericContent.Model.ILocatable;
        /// <summary>
        /// Download has five overloads in this interface (IBlobContent, Document, Thumbnail,
        /// MediaContent, Guid). The choice follows the argument's static type, so a Document held
        /// in a MediaContent variable binds to the MediaContent overload.
        /// </summary>
        System.IO.Stream Download(IBlobContent content);
        System.IO.Stream Download(Telerik.Sitefinity.Libraries.Model.Document document);
        bool IsBlobStorageProviderUsed(string blobProviderName);
        /// <summary>
        /// The four Start...Task methods each return a Guid. Provider and transaction names default
        /// to null, and each task title defaults to the literal shown in its signature.
        /// </summary>
        System.Guid StartLibraryMoveTask(System.Guid sourceId, System.Guid newParentId, string librariesProvider = null, string transactionName = null);
        System.Guid StartRelocateLibraryItemsTask(System.Guid libraryId, string providerName = null, string taskTitle = "RelocateLibrary");
        /// <summary>
        /// profilesFilter defaults to null, so a caller that omits it passes no profile names.
        /// </summary>
        System.Guid StartThumbnailDeleteTask(System.Guid libraryId, string providerName = null, string[] profilesFilter = null, string taskTitle = "DeleteThumbnails");
        System.Guid StartThumbnailRegenerationTask(System.Guid libraryId, string providerName = null, string[] profilesFilter = null, string taskTitle = "RegenerateThumbnails");
        /// <summary>
        /// Only the item and URL are required; without further arguments, isDefault and
        /// redirectToDefault are false and cultureId is null.
        /// </summary>
        void AddMediaFileUrl(MediaContent mediaContentItem, string fileUrl, bool isDefault = false, bool redirectToDefault = false, int? cultureId = null);
        void ChangeFolderParent(Telerik.Sitefinity.IFolder folder, Telerik.Sitefinity.IFolder newParent);
        void ChangeItemFolder(MediaContent item, Telerik.Sitefinity.IFolder newParent);
        /// <summary>
        /// CheckIn, CheckOut, Edit, Publish, GetLive, GetMaster, GetTemp and Schedule each have
        /// five overloads (Album, Library, VideoLibrary, DocumentLibrary, Content). Each returns
        /// the type it was passed, so results need no cast.
        /// </summary>
        Album CheckIn(Album item);
        Library CheckIn(Library item);
        VideoLibrary CheckIn(VideoLibrary item);
        DocumentLibrary CheckIn(DocumentLibrary item);
        Content CheckIn(Content item);
        Content CheckOut(Content item);
        Library CheckOut(Library item);
        VideoLibrary CheckOut(VideoLibrary item);
        Album CheckOut(Album item);
        DocumentLibrary CheckOut(DocumentLibrary item);
        /// <summary>
        /// Seven Copy overloads, one per concrete type; CopyMediaContent takes the MediaContent
        /// base type under its own name.
        /// </summary>
        void Copy(DocumentLibrary source, DocumentLibrary destination);
        void Copy(Album source, Album destination);
        void Copy(Video source, Video destination);
        void Copy(Document source, Document destination);
        void Copy(Image source, Image destination);
        void Copy(Content source, Content destination);
        void Copy(VideoLibrary source, VideoLibrary destination);
        void CopyMediaContent(MediaContent source, MediaContent destination);
        /// <summary>
        /// regenerateThumbnails is optional and false unless given.
        /// </summary>
        void CopyUploadedContent(MediaContent item, System.Globalization.CultureInfo sourceCulture, bool regenerateThumbnails = false);
        /// <summary>
        /// Most Create members come in pairs, one taking an explicit Guid and one without.
        /// CreateMediaFileLink, CreateMediaFileUrl and the two thumbnail creators have no id form.
        /// </summary>
        Album CreateAlbum(System.Guid id);
        Album CreateAlbum();
        Document CreateDocument(System.Guid id);
        Document CreateDocument();
        DocumentLibrary CreateDocumentLibrary(System.Guid id);
        DocumentLibrary CreateDocumentLibrary();
        Telerik.Sitefinity.IFolder CreateFolder(System.Guid id, Telerik.Sitefinity.IFolder parentFolder);
        Telerik.Sitefinity.IFolder CreateFolder(Telerik.Sitefinity.IFolder parentFolder);
        Image CreateImage();
        Image CreateImage(System.Guid id);
        /// <summary>
        /// A thumbnail is made either by thumbnail name, or by an image method name with its
        /// parameters in a NameValueCollection.
        /// </summary>
        Thumbnail CreateImageThumbnail(MediaContent liveMediaContent, string thumbnailName);
        Thumbnail CreateImageThumbnail(MediaContent liveMediaContent, string imageMethod, System.Collections.Specialized.NameValueCollection parameters);
        LanguageData CreateLanguageData(System.Guid id);
        LanguageData CreateLanguageData();
        MediaFileLink CreateMediaFileLink();
        MediaFileUrl CreateMediaFileUrl();
        Video CreateVideo();
        Video CreateVideo(System.Guid id);
        VideoLibrary CreateVideoLibrary();
        VideoLibrary CreateVideoLibrary(System.Guid id);
        /// <summary>
        /// Folders, media file URLs and media file links share the overloaded Delete; each other
        /// type has its own Delete... method.
        /// </summary>
        void Delete(Telerik.Sitefinity.IFolder folder);
        void Delete(MediaFileUrl mediaFileUrlToDelete);
        void Delete(MediaFileLink mediaFileLinkToDelete);
        void DeleteAlbum(Album albumToDelete);
        void DeleteDocument(Document documentToDelete);
        void DeleteDocumentLibrary(DocumentLibrary libraryToDelete);
        void DeleteImage(Image imageToDelete);
        void DeleteLibrary(Library libraryToDelete);
        void DeleteVideo(Video videoToDelete);
        void DeleteVideoLibrary(VideoLibrary libraryToDelete);
        System.IO.Stream Download(Thumbnail thumbnail);
        System.IO.Stream Download(MediaContent content);
        System.IO.Stream Download(System.Guid mediaItemId);
        Content Edit(Content item);
        VideoLibrary Edit(VideoLibrary item);
        Album Edit(Album item);
        DocumentLibrary Edit(DocumentLibrary item);
        Library Edit(Library item);
        Telerik.Sitefinity.IFolder FindFolderById(System.Guid id);
        /// <summary>
        /// One overload takes a FileInfo for the video file as well as the Video; the other takes
        /// only the Video item.
        /// </summary>
        void GenerateVideoThumbnails(Video video, System.IO.FileInfo videofile);
        void GenerateVideoThumbnails(Video video);
        Album GetAlbum(System.Guid id);
        IQueryable<Album> GetAlbums();
        IQueryable<Telerik.Sitefinity.IFolder> GetAllFolders(Telerik.Sitefinity.IFolder parentFolder);
        /// <summary>
        /// GetCheckedOutBy returns a Guid per item type. IsCheckedOutBy compares against a
        /// caller-supplied user id, while IsCheckedOut takes no user.
        /// </summary>
        System.Guid GetCheckedOutBy(VideoLibrary item);
        System.Guid GetCheckedOutBy(Library item);
        System.Guid GetCheckedOutBy(Content item);
        System.Guid GetCheckedOutBy(Album item);
        System.Guid GetCheckedOutBy(DocumentLibrary item);
        IQueryable<Telerik.Sitefinity.IFolder> GetChildFolders(Telerik.Sitefinity.IFolder parentFolder);
        IQueryable<MediaContent> GetChildItems(Telerik.Sitefinity.IFolder parentFolder);
        IQueryable<MediaContent> GetDescendants(Telerik.Sitefinity.IFolder parentFolder);
        Document GetDocument(System.Guid id);
        IQueryable<DocumentLibrary> GetDocumentLibraries();
        DocumentLibrary GetDocumentLibrary(System.Guid id);
        IQueryable<Document> GetDocuments();
        /// <summary>
        /// Besides the returned link, two more results come back through out parameters, which
        /// callers must declare even when they need only the link.
        /// </summary>
        MediaFileLink GetFileFromUrl(string url, bool published, out string redirectUrl, out int resolvedCultureId);
        Telerik.Sitefinity.IFolder GetFolder(System.Guid id);
        Image GetImage(System.Guid id);
        IQueryable<Image> GetImages();
        Telerik.Sitefinity.IFolder GetItemFolder(MediaContent item);
        /// <summary>
        /// Constrained to IContent, so the query can be typed to any content model, not only the
        /// media types listed here.
        /// </summary>
        IQueryable<TItem> GetItems<TItem>() where TItem : IContent;
        string GetItemTemporaryFilePath(MediaContent content, string fileName);
        LanguageData GetLanguageData(System.Guid id);
        Album GetLive(Album cnt);
        Content GetLive(Content cnt);
        VideoLibrary GetLive(VideoLibrary cnt);
        Library GetLive(Library cnt);
        DocumentLibrary GetLive(DocumentLibrary cnt);
        Content GetMaster(Content cnt);
        VideoLibrary GetMaster(VideoLibrary cnt);
        DocumentLibrary GetMaster(DocumentLibrary cnt);
        Album GetMaster(Album cnt);
        Library GetMaster(Library cnt);
        IQueryable<MediaFileLink> GetMediaFileLinks();
        IQueryable<MediaFileUrl> GetMediaFileUrls();
        MediaContent GetMediaItem(System.Guid id);
        VideoLibrary GetTemp(VideoLibrary cnt);
        Content GetTemp(Content cnt);
        Library GetTemp(Library cnt);
        DocumentLibrary GetTemp(DocumentLibrary cnt);
        Album GetTemp(Album cnt);
        Video GetVideo(System.Guid id);
        IQueryable<VideoLibrary> GetVideoLibraries();
        VideoLibrary GetVideoLibrary(System.Guid id);
        IQueryable<Video> GetVideos();
        bool IsCheckedOut(Content item);
        bool IsCheckedOut(VideoLibrary item);
        bool IsCheckedOut(Library item);
        bool IsCheckedOut(DocumentLibrary item);
        bool IsCheckedOut(Album item);
        bool IsCheckedOutBy(Album item, System.Guid userId);
        bool IsCheckedOutBy(VideoLibrary item, System.Guid userId);
        bool IsCheckedOutBy(Content item, System.Guid userId);
        bool IsCheckedOutBy(Library item, System.Guid userId);
        bool IsCheckedOutBy(DocumentLibrary item, System.Guid userId);
        /// <summary>
        /// Both this and RecompileMediaFileUrls take a string-keyed dictionary; here it is
        /// required, there it defaults to null.
        /// </summary>
        void LoadMediaContentAdditionalInfo(MediaContent mediaContentItem, Dictionary<string, object> mediaContentAdditionalInfo);
        void MoveItemToLibrary(MediaContent item, Library library);
        DocumentLibrary Publish(DocumentLibrary item);
        Library Publish(Library item);
        Album Publish(Album item);
        Content Publish(Content item);
        VideoLibrary Publish(VideoLibrary item);
        void RecompileMediaFileUrls(MediaContent mediaContentItem, Dictionary<string, object> additionalInfo = null);
        /// <summary>
        /// expirationDate may be null; publicationDate may not.
        /// </summary>
        Content Schedule(Content item, DateTime publicationDate, DateTime? expirationDate);
        VideoLibrary Schedule(VideoLibrary item, DateTime publicationDate, DateTime? expirationDate);
        DocumentLibrary Schedule(DocumentLibrary item, DateTime publicationDate, DateTime? expirationDate);
        Library Schedule(Library item, DateTime publicationDate, DateTime? expirationDate);
        Album Schedule(Album item, DateTime publicationDate, DateTime? expirationDate);
        /// <summary>
        /// Unpublish has only three overloads (VideoLibrary, DocumentLibrary, Album); there are
        /// none for Content or Library.
        /// </summary>
        VideoLibrary Unpublish(VideoLibrary cnt);
        DocumentLibrary Unpublish(DocumentLibrary cnt);
        Album Unpublish(Album cnt);
        void UpdateThumbnail(System.Guid id, byte[] data);
        /// <summary>
        /// System.IO.Stream exposes no file name, so the extension is passed alongside the stream.
        /// This four-argument overload adds the uploadAndReplace flag.
        /// </summary>
        void Upload(MediaContent content, System.IO.Stream source, string extension, bool uploadAndReplace);
        void Upload(MediaContent content, System.IO.Stream source, string extension);
        void SaveChanges();
    }
}
