#!/usr/bin/env python3
"""Starts the site as the README says (web/run.sh) on free loopback ports, posts to its handler, stops it."""
import json, os, signal, socket, subprocess, sys, time, urllib.parse, urllib.request

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
LOOKUP = 'VALRELIO.Auth.Common.EntityLookUpAction'


def free_port():
    with socket.socket() as s:
        s.bind(('127.0.0.1', 0))
        return s.getsockname()[1]


def post(url, body, content_type):
    req = urllib.request.Request(url, data=body.encode('utf-8'), headers={'Content-Type': content_type})
    with urllib.request.urlopen(req, timeout=60) as res:
        return json.loads(res.read().decode('utf-8-sig'))


def post_json(url, action, args):
    return post(url, json.dumps({'Controller': LOOKUP, 'Action': action, 'Args': args}), 'application/json; charset=utf-8')


def main():
    port, fastcgi_port = free_port(), free_port()
    url = 'http://127.0.0.1:%d/auth.ashx' % port
    env = dict(os.environ, PORT=str(port), FASTCGI_PORT=str(fastcgi_port))
    site = subprocess.Popen([os.path.join(ROOT, 'web', 'run.sh')], env=env, start_new_session=True)
    passed, failed = 0, 0

    def check(name, ok):
        nonlocal passed, failed
        print(('ok     ' if ok else 'FAILED ') + name)
        passed, failed = passed + bool(ok), failed + (not ok)

    try:
        dept = {'EntityFullName': 'VALRELIO.Sample.Dept'}
        deadline = time.time() + 300
        while True:
            try:
                roots = post_json(url, 'GetEntityRootDataByFullName', [dept])
                break
            except OSError:
                if time.time() > deadline or site.poll() is not None:
                    raise
                time.sleep(1)
        check('JSON request for the tree roots', roots['IsSuccess'] and roots['StatusCode'] == 'OK'
              and [r['ID'] for r in roots['Data']] == ['D1', 'D4'] and roots['Data'][0]['Name'] == '总部')

        infos = post_json(url, 'GetPropertyInfo', [{'EntityFullName': 'VALRELIO.Sample.Employee'}])
        check('JSON request for property infos', infos['IsSuccess'] and infos['Data']['KeyProperty']['Name'] == 'ID'
              and [p['Name'] for p in infos['Data']['PropertyInfos']] == ['ID', 'Name', 'Code', 'Kind', 'Dept'])

        form = urllib.parse.urlencode({'uiController': LOOKUP, 'action': 'GetClassQueryList',
                                       'args': json.dumps([{'EntityFullName': 'VALRELIO.Sample.EmployeeKind'}])})
        kinds = post(url, form, 'application/x-www-form-urlencoded')
        check('form-encoded request', kinds['IsSuccess'] and kinds['Data'][0] == ['1', '正式'])

        for name, action, args, code in [('unknown action', 'Nope', [], 'NOT_FOUND_UI_CONTROLLER_METHOD'),
                                         ('wrong argument count', 'GetPropertyInfo', [], 'UI_CONTROLLER_ARGUMENT_NOT_MATCH')]:
            error = post_json(url, action, args)
            check(name, error['IsSuccess'] is False and error['StatusCode'] == 'ERROR'
                  and code in error['ResultMsg'] and code in error['StackMsg'])
    finally:
        site.send_signal(signal.SIGTERM)
        try:
            site.wait(timeout=30)
        except subprocess.TimeoutExpired:
            os.killpg(site.pid, signal.SIGKILL)
    time.sleep(1)
    for p in (port, fastcgi_port):
        with socket.socket() as s:
            check('port %d free after the stop' % p, s.connect_ex(('127.0.0.1', p)) != 0)
    print('%d passed, %d failed' % (passed, failed))
    return 1 if failed else 0


if __name__ == '__main__':
    sys.exit(main())
