/*
 * Scaffold-style admin CRUD over cooperation requests, bound to the concrete DataBaseContext
 * rather than the IDataBaseContext interface. Each GET/POST pair shares a view: GETs load the
 * record or fill the City and CooperationType dropdowns, and POSTs validate, write through
 * SaveChangesAsync and redirect to Index. When validation fails, the dropdowns are rebuilt with
 * the posted foreign keys preselected, because ViewData does not survive between requests. Missing
 * ids and missing rows both end in NotFound.
 */
using RalroVan.Persistence.Context;
using RalroVan.Domain.Entities.cooperation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Areas.AdminCP.Controllers
{
    [Area("AdminCP")]
    [ApiExplorerSettings(IgnoreApi =true)]
    public class CooperationRequestsController : Controller
    {
        private readonly DataBaseContext _context;

        public CooperationRequestsController(DataBaseContext context)
        {
            _context = context;
        }

        // GET: AdminCP/CooperationRequests
        public async Task<IActionResult> Index()
        {
            // Both lookups are eager-loaded so the list can show city and type names from one
            // query.
            var dataBaseContext = _context.CooperationRequests.Include(c => c.City).Include(c => c.CooperationType);
            return View(await dataBaseContext.ToListAsync());
        }

        // GET: AdminCP/CooperationRequests/Details/5
        public async Task<IActionResult> Details(int? id)
        {
            // A URL without an id segment binds null, for example /Details instead of /Details/5.
            if (id == null)
            {
                return NotFound();
            }

            var cooperationRequest = await _context.CooperationRequests
                .Include(c => c.City)
                .Include(c => c.CooperationType)
                .FirstOrDefaultAsync(m => m.Id == id);
            if (cooperationRequest == null)
            {
                return NotFound();
            }

            return View(cooperationRequest);
        }

        // GET: AdminCP/CooperationRequests/Create
        public IActionResult Create()
        {
            // Option values are Id and display text is Name, matching the CityId and
            // CooperationTypeId fields the form posts back.
            ViewData["CityId"] = new SelectList(_context.Cities, "Id", "Name");
            ViewData["CooperationTypeId"] = new SelectList(_context.CooperationTypes, "Id", "Name");
            return View();
        }

        // POST: AdminCP/CooperationRequests/Create
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create([Bind("Id,Name,Family,Description,PhoneNumber,CityId,CooperationTypeId")] CooperationRequest cooperationRequest)
        {
            if (ModelState.IsValid)
            {
                // Add on the context infers the entity set from the runtime type of the object.
                _context.Add(cooperationRequest);
                await _context.SaveChangesAsync();
                return RedirectToAction(nameof(Index));
            }
            // The lists are rebuilt with the posted ids as the selected values so the form keeps
            // the user's choices.
            ViewData["CityId"] = new SelectList(_context.Cities, "Id", "Name", cooperationRequest.CityId);
            ViewData["CooperationTypeId"] = new SelectList(_context.CooperationTypes, "Id", "Name", cooperationRequest.CooperationTypeId);
            return View(cooperationRequest);
        }

        // GET: AdminCP/CooperationRequests/Edit/5
        public async Task<IActionResult> Edit(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // FindAsync checks entities the context already tracks before querying. Navigations
            // are not loaded here because the edit form only needs the keys.
            var cooperationRequest = await _context.CooperationRequests.FindAsync(id);
            if (cooperationRequest == null)
            {
                return NotFound();
            }
            ViewData["CityId"] = new SelectList(_context.Cities, "Id", "Name", cooperationRequest.CityId);
            ViewData["CooperationTypeId"] = new SelectList(_context.CooperationTypes, "Id", "Name", cooperationRequest.CooperationTypeId);
            return View(cooperationRequest);
        }

        // POST: AdminCP/CooperationRequests/Edit/5
        // To protect from overposting attacks, enable the specific properties you want to bind to.
        // For more details, see http://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, [Bind("Id,Name,Family,Description,PhoneNumber,CityId,CooperationTypeId")] CooperationRequest cooperationRequest)
        {
            // The route id and the bound Id must agree; a form whose hidden Id was changed is
            // refused.
            if (id != cooperationRequest.Id)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {
                    // Update attaches the detached posted instance and marks all its properties
                    // modified, so the whole row is rewritten.
                    _context.Update(cooperationRequest);
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // A concurrency failure is reported as NotFound only when the row has since
                    // been deleted; any other conflict is rethrown.
                    if (!CooperationRequestExists(cooperationRequest.Id))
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
            ViewData["CityId"] = new SelectList(_context.Cities, "Id", "Name", cooperationRequest.CityId);
            ViewData["CooperationTypeId"] = new SelectList(_context.CooperationTypes, "Id", "Name", cooperationRequest.CooperationTypeId);
            return View(cooperationRequest);
        }

        // GET: AdminCP/CooperationRequests/Delete/5
        public async Task<IActionResult> Delete(int? id)
        {
            if (id == null)
            {
                return NotFound();
            }

            // This GET only shows the confirmation page with related names, and nothing is removed
            // until the POST.
            var cooperationRequest = await _context.CooperationRequests
                .Include(c => c.City)
                .Include(c => c.CooperationType)
                .FirstOrDefaultAsync(m => m.Id == id);
            if (cooperationRequest == null)
            {
                return NotFound();
            }

            return View(cooperationRequest);
        }

        // POST: AdminCP/CooperationRequests/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(int id)
        {
            // ActionName maps this POST to the same Delete URL as the confirmation page. Looking
            // the row up again here returns NotFound if it is already gone.
            var cooperationRequest = await _context.CooperationRequests.FindAsync(id);
            if (cooperationRequest == null)
            {
                return NotFound();
            }
            _context.CooperationRequests.Remove(cooperationRequest);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool CooperationRequestExists(int id)
        {
          return _context.CooperationRequests.Any(e => e.Id == id);
        }
    }
}
