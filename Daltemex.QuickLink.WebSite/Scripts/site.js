// The QuickLink pages' behaviour. A form with data-target sends itself in the background and shows the
// answer (a page part, or the message of a JSON answer) in the target; data-auto sends it when the page
// loads. A form with data-json sends its fields as one JSON object in the field data-json names (names
// such as "A[0].B" build lists of objects; empty fields are left out). Date fields with data-epoch are sent as milliseconds since 1970.
(function () {
    function fields(form) {
        var data = {};
        Array.prototype.forEach.call(form.elements, function (e) {
            if (!e.name || e.name === '__RequestVerificationToken' || (e.type === 'checkbox' && !e.checked && !e.dataset.bool) || (e.type !== 'checkbox' && e.value === '')) { return; }
            var value = e.type === 'checkbox' ? (e.dataset.bool ? e.checked : e.value) : e.value;
            var path = e.name.replace(/\]/g, '').split(/[.\[]/), node = data;
            path.forEach(function (key, i) {
                if (i === path.length - 1) { node[key] = /^-?\d+$/.test(value) && e.dataset.text === undefined ? Number(value) : value; return; }
                node[key] = node[key] || (/^\d+$/.test(path[i + 1]) ? [] : {});
                node = node[key];
            });
        });
        Object.keys(data).forEach(function (k) { if (Array.isArray(data[k])) { data[k] = data[k].filter(function (x) { return x !== undefined; }); } });
        return data;
    }
    function send(form) {
        var body = new FormData(form);
        if (form.dataset.json) {
            var token = form.querySelector('[name=__RequestVerificationToken]');
            body = new FormData();
            if (token) { body.append(token.name, token.value); }
            body.append(form.dataset.json, JSON.stringify(fields(form)));
        }
        Array.prototype.forEach.call(form.querySelectorAll('[data-epoch]'), function (e) {
            body.delete(e.name);
            if (e.value) { body.append(e.name, String(Date.parse(e.value))); }
        });
        var target = document.querySelector(form.dataset.target);
        fetch(form.action, { method: form.method || 'post', body: body, credentials: 'same-origin', headers: { 'X-Requested-With': 'XMLHttpRequest' } })
            .then(function (r) { return r.text(); })
            .then(function (text) {
                try {
                    var json = JSON.parse(text);
                    target.textContent = json.Message || json.message || json.ErrorMessage || json.Status || json.status || json.Result || json.result || json.Error || text;
                } catch (e) {
                    target.innerHTML = text;
                    Array.prototype.forEach.call(target.querySelectorAll('form[data-auto]'), send);
                }
            });
    }
    document.addEventListener('submit', function (event) {
        if (event.target.dataset.target) { event.preventDefault(); send(event.target); }
    });
    document.addEventListener('DOMContentLoaded', function () {
        Array.prototype.forEach.call(document.querySelectorAll('form[data-auto]'), send);
    });
})();
