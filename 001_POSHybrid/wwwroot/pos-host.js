// Globals the components call through JS interop: printing, downloads, the clipboard, and times
// in a given time zone.
window.posPrint = {
    // Prints the HTML from a hidden frame; true once the browser's print has been opened.
    printHtml(title, html, kind) {
        const frame = document.createElement('iframe');
        frame.setAttribute('aria-hidden', 'true');
        frame.dataset.printKind = kind || 'document';
        frame.style.cssText = 'position:fixed;right:0;bottom:0;width:0;height:0;border:0';
        document.body.appendChild(frame);
        const doc = frame.contentWindow.document;
        doc.open();
        doc.write(html);
        doc.close();
        doc.title = title || document.title;
        frame.contentWindow.focus();
        frame.contentWindow.print();
        setTimeout(() => frame.remove(), 60000);
        return true;
    },
    downloadText(fileName, text, mime) {
        const url = URL.createObjectURL(new Blob([text], { type: mime || 'text/plain' }));
        const link = document.createElement('a');
        link.href = url;
        link.download = fileName;
        document.body.appendChild(link);
        link.click();
        link.remove();
        setTimeout(() => URL.revokeObjectURL(url), 10000);
    },
    async copyText(text) {
        await navigator.clipboard.writeText(text);
    },
    // The host's answer to a direct-print request; the page hears it as a 'pos-direct-print' event.
    completeDirectPrint(succeeded, error) {
        window.dispatchEvent(new CustomEvent('pos-direct-print', { detail: { succeeded, error } }));
    }
};

window.posTime = {
    formatUtc(isoUtc, timeZoneId) {
        return new Intl.DateTimeFormat('en-IN', {
            day: '2-digit', month: 'short', year: 'numeric', hour: '2-digit', minute: '2-digit',
            timeZone: timeZoneId || 'UTC', timeZoneName: 'short'
        }).format(new Date(isoUtc));
    }
};
