/*
 * Admin CRUD for cooperation types, the lookup list that CooperationRequestsController offers in
 * its type dropdown. GETs show pages and POSTs write against the concrete DataBaseContext, binding
 * only Id and Name from forms. Each successful write redirects to Index, and absent ids or rows
 * return NotFound.
 */
using RalroVan.Persistence.Context;
using RalroVan.Domain.Entities.cooperation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Areas.AdminCP.Controllers
{
    [Area("AdminCP")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class CooperationTypesController : Controller
    {
        private readonly DataBaseContext _context;

        public CooperationTypesController(DataBaseContext context)
        {
            _context = context;
        }

        // GET: AdminCP/CooperationTypes
        public async Task<IActionResult> Index()
        {
            // No ordering is applied, so the list comes back in whatever order the database
            // returns.
            return View(await _context.CooperationTypes.ToListAsync());
        }

        // GET: AdminCP/CooperationTypes/Details/5
        public async Task<IActionResult> Details(int? id)
        {
            // A null id comes from a URL with no id segment.
            if (id == null)
            {
                return NotFound();
            }

            // FirstOrDefaultAsync yields null for an unknown id, which becomes NotFound rather
            // than an exception.
            var cooperationType = await _context.CooperationTypes
                .FirstOrDefaultAsync(m => m.Id == id);
            if (cooperationType == null)
            {
                return NotFound();
            }

            return View(cooperationType);
        }

        // GET: AdminCP/CooperationTypes/Create
        public IActionResult Create()
        {
            return View();
        }

        // POST: AdminCP/CooperationTypes/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("Id,Name")] CooperationType cooperationType)
        {
            // On invalid input the bound object is returned to the same view so validation
            // messages show beside the entered Name.
            if (ModelState.IsValid)
            {
                _context.Add(cooperationType);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            return View(cooperationType);
        }

        // GET: AdminCP/CooperationTypes/Edit/5
        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync looks up by primary key and returns the tracked instance if the context
            // already holds one.
            var cooperationType = await _context.CooperationTypes.FindAsync(id);
            if (cooperationType == null)
            {
                return NotFound();
            }
            return View(cooperationType);
        }

        // POST: AdminCP/CooperationTypes/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("Id,Name")] CooperationType cooperationType)
        {
            // This rejects a posted Id that differs from the one in the route.
            if (id != cooperationType.Id)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // The posted object is attached as modified, so saving overwrites Name for
                    // that Id.
                    _context.Update(cooperationType);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // Only a vanished row turns a concurrency exception into NotFound; any other
                    // conflict propagates.
                    if (!CooperationTypeExists(cooperationType.Id))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }
                return RedirectToAction(nameof(Index));
            }
            return View(cooperationType);
        }

        // GET: AdminCP/CooperationTypes/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            var cooperationType = await _context.CooperationTypes
                .FirstOrDefaultAsync(m => m.Id == id);
            if (cooperationType == null)
            {
                return NotFound();
            }

            return View(cooperationType);
        }

        // POST: AdminCP/CooperationTypes/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // The row is reloaded by key because the POST receives only the id, and one already
            // deleted yields NotFound instead of a failed Remove.
            var cooperationType = await _context.CooperationTypes.FindAsync(id);
            if (cooperationType == null)
            {
                return NotFound();
            }
            _context.CooperationTypes.Remove(cooperationType);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// This is queried after a concurrency failure to tell a deleted row from a conflicting
        /// edit.
        /// </summary>
        private bool CooperationTypeExists(int id)
        {
          return _context.CooperationTypes.Any(e => e.Id == id);
        }
    }
}
