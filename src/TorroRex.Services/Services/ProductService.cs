/*
 * Manages products by creating and updating Product records together with their linked image
 * attachments, soft-deleting them, and reading them either from one in-memory cached list of all
 * products or straight from repositories. Get, Delete and Update find products by id in the list
 * that GetCachedProducts loads under a single cache key. Each successful write removes that key,
 * so the next read reloads from the repository. Create and Update both need at least one Arabic
 * and one English image id, and every id must resolve to a product attachment in the matching
 * language before anything is written. GetProductsList joins the delivery service's product list
 * with database rows by barcode.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.ProductModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services
{
    public class ProductService : BaseService, IProductService
    {
        private readonly IProductRepository _productRepository;
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IDeliveryOTOService _deliveryOTOService;
        /// <summary>
        /// The one cache key under which the full product list is stored; Create, Update and Delete
        /// all remove it after writing.
        /// </summary>
        private const string PRODUCTS_KEY = "product:product-all#";

        /// <summary>
        /// _cache and _config, used below, come from BaseService, which receives the provider and
        /// memory cache; the repositories and delivery service are resolved through provider
        /// extension methods.
        /// </summary>
        public ProductService(IServiceProvider serviceProvider,
            IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _productRepository = serviceProvider.GetProductRepository();
            _attachmentRepository = serviceProvider.GetAttachmentRepository();
            _deliveryOTOService = serviceProvider.GetDeliveryOTOService();
        }

        public async Task<ProductDTO> Create(CreateProductRequest request)
        {
            if (request == null)
                throw new KSAException(Common.Exceptions.KSAExceptionCode.General.InvalidParameter);
            // Either language list being null or empty fails here, before any repository call.
            if (request.ArabicImageIds == null || !request.ArabicImageIds.Any() || request.EnglishImageIds == null || !request.EnglishImageIds.Any())
                throw new KSAException(Common.Exceptions.KSAExceptionCode.Attachment.InvalidIds);

            IEnumerable<Attachment> enAttachments = await _attachmentRepository.Get(request.EnglishImageIds, Entities.Enums.ServiceLanguage.English, Entities.Enums.AttachmentCategory.Product);
            IEnumerable<Attachment> arAttachments = await _attachmentRepository.Get(request.ArabicImageIds, Entities.Enums.ServiceLanguage.Arabic, Entities.Enums.AttachmentCategory.Product);
            // A count mismatch means some id did not come back as a product attachment in that
            // language. For example, three English ids with one unknown return two attachments, 2
            // != 3, so InvalidIds is thrown. A null result also fails, because null?.Count() is
            // null and never equals a count.
            if (enAttachments?.Count() == request.EnglishImageIds.Count() &&
                arAttachments?.Count() == request.ArabicImageIds.Count())
            {
                // English attachments come first, and the checks above guarantee at least one, so
                // attachments[0], the cover photo, is always an English image.
                List<Attachment> attachments = new List<Attachment>(enAttachments.Concat(arAttachments));
                var product = new Product
                {
                    DescriptionAR = request.DescriptionAR,
                    DescriptionEN = request.DescriptionEN,
                    IsFeatured = request.IsFeatured,
                    Price = request.Price,
                    TitleAR = request.TitleAR,
                    TitleEN = request.TitleEN,
                    Barcode = request.Barcode,
                    SKU = request.SKU,
                    Name = request.Name,
                    CoverPhotoUrl = attachments[0].FileUrl
                };
                // The product must be added before the loop, because attachments are linked to the
                // Id of the product returned by Add.
                var dbProduct = await _productRepository.Add(product);
                // The attachment updates run concurrently and are awaited together. If any fails,
                // WhenAll throws after all finish, and the cache removal below is never reached.
                List<Task> updateAttachments = new List<Task>();
                foreach (Attachment attachment in attachments)
                {
                    attachment.ProductId = dbProduct.Id;
                    updateAttachments.Add(_attachmentRepository.Update(attachment));
                }
                await Task.WhenAll(updateAttachments);
                // A failure to clear the cache is swallowed, since the database write has already
                // succeeded.
                try
                {
                    _cache.Remove(PRODUCTS_KEY);
                }
                catch
                {
                }
                // The image collections are deferred LINQ queries over the local attachments list,
                // split by FileLanguage.
                return new ProductDTO(dbProduct)
                {
                    ArabicImages = attachments.Where(x => x.FileLanguage == Entities.Enums.ServiceLanguage.Arabic).Select(x => new ImageDTO(x)),
                    EnglishImages = attachments.Where(x => x.FileLanguage == Entities.Enums.ServiceLanguage.English).Select(x => new ImageDTO(x))
                };
            }
            else
                throw new KSAException(TorroRex.Common.Exceptions.KSAExceptionCode.Attachment.InvalidIds);
        }

        public async Task Delete(int id)
        {
            // The lookup uses the cached list, so an id missing from it raises LoadingError even
            // if a row exists. The cached instance itself is what SoftDelete receives.
            var cacheProduct = (await GetCachedProducts()).FirstOrDefault(p => p.Id == id);
            if (cacheProduct == null)
                throw new KSAException(Common.Exceptions.KSAExceptionCode.Product.LoadingError);
            await _productRepository.SoftDelete(cacheProduct);
            try
            {
                _cache.Remove(PRODUCTS_KEY);
            }
            catch
            {
            }
        }

        public async Task<ProductDTO> Get(int id)
        {
            // The product comes from the cache, but its attachments are queried from the
            // repository on every call.
            IEnumerable<Product> products = await GetCachedProducts();
            var product = products.FirstOrDefault(p => p.Id == id);
            if (product == null)
                throw new KSAException(Common.Exceptions.KSAExceptionCode.Product.LoadingError);
            IEnumerable<Attachment> attachments = await _attachmentRepository.GetProductsAttachments(id);
            return new ProductDTO(product)
            {
                ArabicImages = attachments.Where(x => x.FileLanguage == Entities.Enums.ServiceLanguage.Arabic).Select(x => new ImageDTO(x)),
                EnglishImages = attachments.Where(x => x.FileLanguage == Entities.Enums.ServiceLanguage.English).Select(x => new ImageDTO(x))
            };
        }

        public async Task<BaseListResponse<ProductDTO>> GetAll(WebParameters parameters)
        {
            // Returns every cached product as a ProductDTO; the image collections are not filled
            // here.
            IEnumerable<Product> products = await GetCachedProducts();
            return new BaseListResponse<ProductDTO>(products.Select(p => new ProductDTO(p)));
        }

        public async Task<BaseListResponse<ProductView>> GetProductsList(Entities.Enums.ServiceLanguage language)
        {
            // Only delivery-service items whose barcode matches a database row are returned. For
            // example, if the service lists A, B and C and the database holds A and C, two views
            // result. If two rows share a barcode, FirstOrDefault takes the first.
            var products = await _deliveryOTOService.GetProducts();
            var barcodes = products.Items.Select(i => i.Barcode);
            var dbProducts = await _productRepository.GetByBarcodes(barcodes);
            var result = new List<ProductView>();
            foreach (var prod in products.Items)
            {
                var db = dbProducts.FirstOrDefault(p => p.Barcode == prod.Barcode);
                if (db != null)
                    result.Add(new ProductView
                    {
                        Id = db.Id,
                        CoverPhotoUrl = db.CoverPhotoUrl,
                        Price = db.Price,
                        Title = language == Entities.Enums.ServiceLanguage.Arabic ? db.TitleAR : db.TitleEN,
                        IsFeatured = db.IsFeatured
                    });
            }
            // OrderByDescending is stable, so products with equal prices keep the delivery
            // service's order.
            result = result.OrderByDescending(prod => prod.Price).ToList();

            return new BaseListResponse<ProductView>(result);
        }

        public async Task Update(UpdateProductRequest request)
        {
            if (request == null)
                throw new KSAException(Common.Exceptions.KSAExceptionCode.General.InvalidParameter);
            if (request.ArabicImageIds == null || !request.ArabicImageIds.Any() || request.EnglishImageIds == null || !request.EnglishImageIds.Any())
                throw new KSAException(Common.Exceptions.KSAExceptionCode.Attachment.InvalidIds);
            var products = await GetCachedProducts();
            // The product is taken from the cached list, so an id missing from the cache raises
            // LoadingError.
            var dbProduct = products.FirstOrDefault(p => p.Id == request.Id);
            if (dbProduct == null)
                throw new KSAException(Common.Exceptions.KSAExceptionCode.Product.LoadingError);
            IEnumerable<Attachment> enAttachments = await _attachmentRepository.Get(request.EnglishImageIds, Entities.Enums.ServiceLanguage.English, Entities.Enums.AttachmentCategory.Product);
            IEnumerable<Attachment> arAttachments = await _attachmentRepository.Get(request.ArabicImageIds, Entities.Enums.ServiceLanguage.Arabic, Entities.Enums.AttachmentCategory.Product);
            if (enAttachments?.Count() == request.EnglishImageIds.Count() &&
                arAttachments?.Count() == request.ArabicImageIds.Count())
            {
                // Unlinking the old attachments finishes before linking the new ones starts. An
                // image present in both sets therefore ends linked to the product, because its
                // last update sets ProductId.
                var oldAttachments = await _attachmentRepository.GetProductsAttachments(dbProduct.Id);
                List<Task> oldAttachmentResetTasks = new List<Task>();
                foreach (Attachment attachment in oldAttachments)
                {
                    attachment.ProductId = null;
                    oldAttachmentResetTasks.Add(_attachmentRepository.Update(attachment));
                }
                await Task.WhenAll(oldAttachmentResetTasks);
                List<Attachment> attachments = new List<Attachment>(enAttachments.Concat(arAttachments));
                List<Task> updateAttachments = new List<Task>();
                foreach (Attachment attachment in attachments)
                {
                    attachment.ProductId = dbProduct.Id;
                    updateAttachments.Add(_attachmentRepository.Update(attachment));
                }
                await Task.WhenAll(updateAttachments);

                // Every editable field is overwritten from the request. Fields left null in the
                // request become null on the product.
                dbProduct.DescriptionAR = request.DescriptionAR;
                dbProduct.DescriptionEN = request.DescriptionEN;
                dbProduct.TitleAR = request.TitleAR;
                dbProduct.TitleEN = request.TitleEN;
                dbProduct.IsFeatured = request.IsFeatured;
                dbProduct.Price = request.Price;
                dbProduct.Name = request.Name;
                dbProduct.Barcode = request.Barcode;
                dbProduct.SKU = request.SKU;
                // As in Create, the cover photo is the first English attachment, which the count
                // check guarantees exists.
                dbProduct.CoverPhotoUrl = attachments[0].FileUrl;

                await _productRepository.Update(dbProduct);
                try
                {
                    _cache.Remove(PRODUCTS_KEY);
                }
                catch
                {
                }
            }
            else
                throw new KSAException(Common.Exceptions.KSAExceptionCode.Attachment.InvalidIds);
        }

        public async Task<DetailedProduct> GetDetailed(int id, Entities.Enums.ServiceLanguage language)
        {
            // Bypasses the cache and reads the product directly with Find, so it reflects the
            // database even before the cache expires.
            var product = await _productRepository.Find(id);
            if (product == null)
                throw new KSAException(Common.Exceptions.KSAExceptionCode.Product.LoadingError);
            // The repository returns only attachments in the requested language, so Photos holds
            // one language's images.
            IEnumerable<ImageDTO> photos = (await _attachmentRepository.GetProductsAttachments(id, language)).Select(a => new ImageDTO(a));
            return new DetailedProduct
            {
                Id = product.Id,
                Title = language == ServiceLanguage.Arabic ? product.TitleAR : product.TitleEN,
                Description = language == ServiceLanguage.Arabic ? product.DescriptionAR : product.DescriptionEN,
                Photos = photos,
                Price = product.Price,
                CoverPhotoUrl = product.CoverPhotoUrl
            };
        }

        public async Task<Entities.API.Models.Base.TotalsBase> GetTotals(ProductParameters parameters)
        {
            // Delegates entirely to the repository generic GetTotals, passing the parameters and
            // the string "Id".
            return await _productRepository.GetTotals<ProductParameters, Entities.API.Models.Base.TotalsBase>(parameters, "Id");
        }

        /// <summary>
        /// On a cache miss, loads every product from the repository and stores the result under
        /// PRODUCTS_KEY. The entry is evicted after the configured absolute number of days, or
        /// earlier if it goes unread for the sliding number of days, whichever comes first.
        /// </summary>
        private async Task<IEnumerable<Product>> GetCachedProducts()
        {
            string cacheKey = $"{PRODUCTS_KEY}";
            return await _cache.GetOrCreateAsync(cacheKey, async (entry) =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _productRepository.GetAll();
            });
        }
    }
}
