/*
 * Manages a signed-in user's shopping cart, which is an unfinished UserOrder together with its
 * OrderItem rows. GetActiveOrder finds the caller's open product order, and AddToCart creates one
 * through CreateOrder when none exists. The update and delete actions load the item, then call
 * CheckUserAccessOrder on its parent order, so a caller can only change items in their own
 * unfinished order. Every change is saved with SaveChangesAsync before the result is returned.
 */
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;

namespace RalroVan.WebSite.Controllers.Api
{
    [Route("api/[controller]/[action]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class OrdersController : ControllerBase
    {
        #region Fields


        private readonly DataBaseContext _context;

        #endregion

        #region Ctor

        public OrdersController(DataBaseContext context)
        {
            _context = context;
        }

        #endregion

        #region APi
        [HttpGet]
        public async Task<IActionResult> GetUserActiveCart()
        {
            // The body is null when the user has no open product order, not an empty cart.
            var res = await GetActiveOrder();
            return Ok(res);
        }

        [HttpPost]
        public async Task<IActionResult> AddToCart(int productId, int count = 1)
        {
            // Counts below 1 are rejected before any database work, so zero or negative quantities
            // never reach an OrderItem.
            if (count < 1)
            {
                return BadRequest(new ResultDto() { Message = "مقدار ورودی نباید کمتر از 1 باشد", IsSuccess = false });
            }

            var product = await _context.Products.FindAsync(productId);
            if (product == null)
            {
                return BadRequest(new ResultDto() { IsSuccess = false, Message = Constant.NotFoundResult });
            }

            // When no open order exists, CreateOrder saves a new UserOrder first so that its
            // generated Id can serve as the item's OrderId.
            var order = await GetActiveOrder();
            if (order == null)
            {
                var orderId = await CreateOrder();
                OrderItem orderDetail = new OrderItem
                {
                    Count = count,
                    OrderId = orderId,
                    ProductId = productId
                };
                await _context.OrderItems.AddAsync(orderDetail);
                await _context.SaveChangesAsync();
            }
            else
            {
                // Each call adds a new OrderItem row and does not look for an existing row with
                // the same product, so adding product 5 twice with count 1 gives two rows rather
                // than one row with count 2.
                OrderItem orderDetail = new OrderItem
                {
                    Count = count,
                    OrderId = order.Id,
                    ProductId = productId
                };
                await _context.OrderItems.AddAsync(orderDetail);
                await _context.SaveChangesAsync();
            }

            return Ok(new ResultDto() { IsSuccess = true, Message = Constant.SuccessResult });
        }

        [HttpPost]
        public async Task<IActionResult> UpdateCartAsync(int cartId, int count)
        {
            // In this action cartId is the OrderItem's key, not the order's.
            var orderItem = await _context.OrderItems.FindAsync(cartId);
            if (orderItem == null)
            {
                return NotFound(new ResultDto() { Message = Constant.NotFoundResult, IsSuccess = false });
            }

            // Access is checked against the item's parent order. A missing, foreign or
            // already-final order yields the same 404 as a missing item, so the response does not
            // reveal which case applied.
            var checkAccess = await CheckUserAccessOrder(orderItem.OrderId);
            if (checkAccess)
            {
                // The count check runs after the ownership check, so a foreign item gets 404 even
                // when the count is invalid.
                if (count < 1)
                {
                    return BadRequest(new ResultDto() { Message = "مقدار ورودی نباید کمتر از 1 باشد", IsSuccess = false });
                }

                orderItem.Count = count;
                await _context.SaveChangesAsync();
                return Ok(new ResultDto() { IsSuccess = true, Message = Constant.SuccessResult });
            }

            return NotFound(new ResultDto() { Message = Constant.NotFoundResult, IsSuccess = false });
        }

        [HttpPost]
        public async Task<IActionResult> DeleteOrderItem(int cartId)
        {
            var orderItem = await _context.OrderItems.FindAsync(cartId);
            if (orderItem == null)
            {
                return NotFound(new ResultDto() { Message = Constant.NotFoundResult, IsSuccess = false });
            }

            // Deletion uses the same ownership rule as updating, so items in a finalized order
            // cannot be removed.
            var checkAccess = await CheckUserAccessOrder(orderItem.OrderId);
            if (checkAccess)
            {
                _context.OrderItems.Remove(orderItem);
                await _context.SaveChangesAsync();
                return Ok(new ResultDto() { IsSuccess = true, Message = Constant.SuccessResult });
            }

            return NotFound(new ResultDto() { Message = Constant.NotFoundResult, IsSuccess = false });
        }

        [HttpPost]
        public async Task<IActionResult> SubmitCart(int cartId)
        {
            // Here cartId is the UserOrder's key, unlike in UpdateCartAsync and DeleteOrderItem.
            var result = await _context.UserOrders.FindAsync(cartId);
            if (result == null)
            {
                return NotFound(new ResultDto() { Message = Constant.NotFoundResult, IsSuccess = false });
            }

            var checkAccess = await CheckUserAccessOrder(cartId);

            return Ok(new ResultDto() { IsSuccess = true, Message = Constant.SuccessResult });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Grants access only when the order exists, belongs to the caller and IsFinally is false;
        /// an order of user A with IsFinally set returns false even for A.
        /// </summary>
        private async Task<bool> CheckUserAccessOrder(int orderId)
        {
            var res = await _context.UserOrders.FindAsync(orderId);
            var userId = Utils.GetUserId(User);
            if (res == null || res.UserId != userId || res.IsFinally)
            {
                return false;
            }

            return true;
        }

        private async Task<UserOrder> GetActiveOrder()
        {
            var userId = Utils.GetUserId(User);
            // Takes the first open Product order of the caller and loads its items with it; if
            // several match, no ordering fixes which one is returned.
            var res = await _context.UserOrders.Include(c => c.OrderItems)
                .FirstOrDefaultAsync(c => c.IsFinally == false && c.UserId == userId && c.OrderType == OrderType.Product);
            return res;
        }

        private async Task<int> CreateOrder()
        {
            var userId = Utils.GetUserId(User);

            // The new order starts unfinished, with the caller's user id and the server's local
            // time.
            var order = new UserOrder()
            {
                CreatedDate = DateTime.Now,
                IsFinally = false,
                UserId = userId
            };
            await _context.UserOrders.AddAsync(order);
            await _context.SaveChangesAsync();
            // Id is read after SaveChangesAsync, when the key generated by the database has been
            // filled in on the tracked entity.
            return order.Id;
        }

        #endregion
    }
}
